/*
 * Reports one long-blocking finding, with the longest blocking time and the number of blocking
 * processes, when the blocking collector read valid data and the longest block exceeds 30 seconds.
 */
using Melretro.BelreTor.Common.Recommendations;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Analyzers
{
    /// <summary>
    /// Looks at blocking: a session blocked for more than 30 seconds.
    /// </summary>
    internal class BlockingAnalyzer : SnapshotAnalyzerBase
    {
        public BlockingAnalyzer() : base("Blocking") { }

        protected override void Analyze(SnapshotCommonRecommendations common, SnapshotCollector sc)
        {
            // Strictly greater: a block of exactly 30 seconds is not reported.
            if (Collected(sc.BlockingProcessCollector) && sc.Metrics.LongestBlockingTimeInSeconds > 30)
            {
                Add(RecommendationType.BlockingLong, sc.Metrics.LongestBlockingTimeInSeconds, sc.Metrics.BlockingProcessCount);
            }
        }
    }
}
