using Melretro.BelreTor.Common.Recommendations;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Analyzers
{
    /// <summary>
    /// Looks at the server's network: TCP segments sent again.
    /// </summary>
    internal class NetworkAnalyzer : SnapshotAnalyzerBase
    {
        public NetworkAnalyzer() : base("Network") { }

        /// <summary>
        /// The share of TCP segments sent again during the collection, in percent; 0 without TCP
        /// samples.
        /// </summary>
        public static double AnalyzeTCP(SnapshotCollector sc)
        {
            if (sc.WMITCPCollector == null || sc.WMITCPCollector.SegmentsPersec == 0)
            {
                return 0;
            }
            return sc.WMITCPCollector.SegmentsRetransmittedPerSec * 100.0 / sc.WMITCPCollector.SegmentsPersec;
        }

        /// <summary>
        /// 4% sent again is already enough evidence to look at the switches and routers.
        /// </summary>
        protected override void Analyze(SnapshotCommonRecommendations common, SnapshotCollector sc)
        {
            if (Collected(sc.WMITCPCollector) && sc.Metrics.RetransmitPercent >= 4)
            {
                Add(RecommendationType.NetworkRetransmitsHigh, sc.Metrics.RetransmitPercent);
            }
        }
    }
}
