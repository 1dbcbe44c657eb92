/*
 * Adds one job-running-long finding for each job the long-running-jobs collector listed, with its
 * name, running seconds and average seconds; this analyzer applies no threshold of its own, so the
 * collector's list decides which jobs appear.
 */
using Melretro.BelreTor.AnalysisEngine.Snapshot.SQL;
using Melretro.BelreTor.Common.Recommendations;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Analyzers
{
    /// <summary>
    /// Looks at the agent jobs running longer than they usually take.
    /// </summary>
    internal class JobAnalyzer : SnapshotAnalyzerBase
    {
        public JobAnalyzer() : base("Jobs") { }

        protected override void Analyze(SnapshotCommonRecommendations common, SnapshotCollector sc)
        {
            // Nothing is added when the collector did not read valid data.
            if (Collected(sc.LongRunningJobsCollector))
            {
                foreach (LongRunningJob job in sc.LongRunningJobsCollector.LongRunningJobs)
                {
                    Add(RecommendationType.JobRunningLong, job.JobName, job.RunningSeconds, job.AverageSeconds);
                }
            }
        }
    }
}
