using System.Data;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.WMI
{
    /// <summary>
    /// One sample of a TCP performance class (raw segment counts since the machine started).
    /// </summary>
    internal class WMITCP
    {
        public WMITCP(DataTable dt)
        {
            WMIObjectProperties props = new WMIObjectProperties(dt);
            SegmentsPersec = props.GetUInt32("SegmentsPersec");
            SegmentsRetransmittedPerSec = props.GetUInt32("SegmentsRetransmittedPersec");
        }

        public uint SegmentsPersec { get; private set; }

        public uint SegmentsRetransmittedPerSec { get; private set; }

        internal static string[] GetPropNames()
        {
            return new[] { "SegmentsPersec", "SegmentsRetransmittedPersec" };
        }
    }
}
