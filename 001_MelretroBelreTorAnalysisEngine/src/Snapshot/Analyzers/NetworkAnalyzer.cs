namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Analyzers
{
    /// <summary>
    /// Looks at the server's network.
    /// </summary>
    internal class NetworkAnalyzer
    {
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
    }
}
