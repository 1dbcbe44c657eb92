namespace Melretro.BelreTor.AnalysisEngine.Snapshot.WMI
{
    /// <summary>
    /// One sample of Win32_PerfRawData_PerfDisk_LogicalDisk for one logical disk (or "_Total").
    /// </summary>
    internal class WMIPerfDiskLogicalDisk : WMIPerfRawData
    {
        public WMIPerfDiskLogicalDisk(WMIObjectProperties props) : base(props)
        {
            AvgDiskQueueLength = props.GetUInt64("AvgDiskQueueLength");
        }

        /// <summary>
        /// The raw queue-length counter: the queue length summed over every 100 ns tick.
        /// </summary>
        public ulong AvgDiskQueueLength { get; private set; }

        internal static string[] GetPropNames()
        {
            return GetPropNames("AvgDiskQueueLength");
        }
    }

    internal class WMIPerfDiskLogicalDiskSnapshots : WMIPerfRawDataSnapshots<WMIPerfDiskLogicalDisk>
    {
        /// <summary>
        /// The disk's average queue length between the first and the newest sample.
        /// </summary>
        public double AvgDiskQueueLength
        {
            get { return Fraction(d => d.AvgDiskQueueLength); }
        }
    }
}
