using Melretro.BelreTor.Common.Recommendations;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Analyzers
{
    /// <summary>
    /// Looks at the server's own settings: max server memory against the machine's memory.
    /// </summary>
    internal class ServerAnalyzer : SnapshotAnalyzerBase
    {
        public ServerAnalyzer() : base("Server") { }

        protected override void Analyze(SnapshotCommonRecommendations common, SnapshotCollector sc)
        {
            ulong physicalMB = sc.Current.TotalPhysicalMemory / (1024 * 1024);
            if (Collected(sc.ServerPropertiesCollector) && physicalMB > 0 && sc.ServerPropertiesCollector.MaxServerMemory >= physicalMB)
            {
                Add(RecommendationType.MaxServerMemoryNotSet, sc.ServerPropertiesCollector.MaxServerMemory, physicalMB);
            }
        }
    }
}
