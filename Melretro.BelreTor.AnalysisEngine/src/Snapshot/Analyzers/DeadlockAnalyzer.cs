/*
 * Reports one deadlock finding carrying the recorded deadlock count, when the deadlock collector
 * read valid data and counted at least one deadlock.
 */
using Melretro.BelreTor.Common.Recommendations;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Analyzers
{
    /// <summary>
    /// Looks at the deadlocks the server recorded.
    /// </summary>
    internal class DeadlockAnalyzer : SnapshotAnalyzerBase
    {
        public DeadlockAnalyzer() : base("Deadlocks") { }

        protected override void Analyze(SnapshotCommonRecommendations common, SnapshotCollector sc)
        {
            // Collected is checked first, so a collector that did not run adds nothing.
            if (Collected(sc.DeadlockCollector) && sc.DeadlockCollector.DeadlockCount > 0)
            {
                Add(RecommendationType.Deadlocks, sc.DeadlockCollector.DeadlockCount);
            }
        }
    }
}
