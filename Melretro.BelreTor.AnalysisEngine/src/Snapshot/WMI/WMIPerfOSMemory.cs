/*
 * Builds a memory sample from a named-values table and averages its raw page counter into pages
 * per second over the collection.
 */
using System.Data;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.WMI
{
    /// <summary>
    /// One sample of Win32_PerfRawData_PerfOS_Memory.
    /// </summary>
    internal class WMIPerfOSMemory : WMIPerfRawData
    {
        /// <summary>
        /// The table's Name/Value rows become properties first, then the private constructor reads
        /// them.
        /// </summary>
        public WMIPerfOSMemory(DataTable dt) : this(new WMIObjectProperties(dt)) { }

        private WMIPerfOSMemory(WMIObjectProperties props) : base(props)
        {
            PagesPersec = props.GetUInt64("PagesPersec");
        }

        public ulong PagesPersec { get; private set; }

        internal static string[] GetPropNames()
        {
            return GetPropNames("PagesPersec");
        }
    }

    internal class WMIPerfOSMemorySnapshots : WMIPerfRawDataSnapshots<WMIPerfOSMemory>
    {
        public double AvgPagesPerSecond
        {
            // Left unrounded, unlike the other rates; for example, 1200 pages over 60 seconds
            // gives 20.
            get { return Rate(m => m.PagesPersec); }
        }
    }
}
