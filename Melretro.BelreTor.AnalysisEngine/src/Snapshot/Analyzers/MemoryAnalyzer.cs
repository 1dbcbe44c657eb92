using Melretro.BelreTor.Common.Recommendations;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Analyzers
{
    /// <summary>
    /// Looks at the server's memory: how long pages stay in the buffer pool, and queries waiting
    /// for memory. Memory pressure asks for the page compression check.
    /// </summary>
    internal class MemoryAnalyzer : SnapshotAnalyzerBase
    {
        public MemoryAnalyzer() : base("Memory") { }

        protected override void Analyze(SnapshotCommonRecommendations common, SnapshotCollector sc)
        {
            if (!Collected(sc.SampledServerResourcesCollector))
            {
                return;
            }
            if (sc.Metrics.PageLifeExpectancy < 300)
            {
                Add(RecommendationType.MemoryPageLifeExpectancyLow, sc.Metrics.PageLifeExpectancy);
                common.PageCompression = true;
            }
            if (sc.SampledServerResourcesCollector.MemoryGrantsPending > 0)
            {
                Add(RecommendationType.MemoryGrantsPending, sc.SampledServerResourcesCollector.MemoryGrantsPending);
            }
        }
    }
}
