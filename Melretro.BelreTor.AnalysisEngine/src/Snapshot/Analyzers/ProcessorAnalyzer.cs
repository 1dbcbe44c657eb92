using Melretro.BelreTor.Common.Recommendations;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Analyzers
{
    /// <summary>
    /// Looks at the processors. A busy server (half the time or more) also asks for the checks of
    /// what else takes CPU: the Themes service, other instances, encrypted connections.
    /// </summary>
    internal class ProcessorAnalyzer : SnapshotAnalyzerBase
    {
        public ProcessorAnalyzer() : base("Processor") { }

        protected override void Analyze(SnapshotCommonRecommendations common, SnapshotCollector sc)
        {
            if ((Collected(sc.WMIPerfOSProcessorCollector) || Collected(sc.RDSCPUUtilizationCollector)) && sc.Metrics.ProcessorUsagePercent >= 50)
            {
                Add(RecommendationType.ProcessorUsageHigh, sc.Metrics.ProcessorUsagePercent, sc.Metrics.ProcessorUsagePercentHigh);
                common.ThemesService = true;
                common.MultipleInstances = true;
                common.EncryptedConnections = true;
            }
        }
    }
}
