using Melretro.BelreTor.Common.Recommendations;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Analyzers
{
    /// <summary>
    /// Looks at the disks: a busiest disk with 10 or more requests waiting. I/O pressure asks for
    /// the page compression check.
    /// </summary>
    internal class IoAnalyzer : SnapshotAnalyzerBase
    {
        public IoAnalyzer() : base("I/O") { }

        protected override void Analyze(SnapshotCommonRecommendations common, SnapshotCollector sc)
        {
            if ((Collected(sc.WMIPerfDiskLogicalDiskCollector) || Collected(sc.RDSDiskQueueDepthCollector)) && sc.Metrics.AverageDiskQueueLengthHigh >= 10)
            {
                Add(RecommendationType.DiskQueueLengthHigh, sc.Metrics.AverageDiskQueueLengthHighName, sc.Metrics.AverageDiskQueueLengthHigh);
                common.PageCompression = true;
            }
        }
    }
}
