/*
 * Holds one physical disk's raw transfer counter for each sample, and gives the average transfers
 * per second across the samples.
 */
using System;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.WMI
{
    /// <summary>
    /// One sample of Win32_PerfRawData_PerfDisk_PhysicalDisk for one disk.
    /// </summary>
    internal class WMIPerfDiskPhysicalDisk : WMIPerfRawData
    {
        public WMIPerfDiskPhysicalDisk(WMIObjectProperties props) : base(props)
        {
            // Properties are looked up without case, so the WMI spelling "Persec" is found
            // whatever its case.
            DiskTransfersPerSec = props.GetUInt64("DiskTransfersPersec");
        }

        public ulong DiskTransfersPerSec { get; private set; }

        internal static string[] GetPropNames()
        {
            return GetPropNames("DiskTransfersPersec");
        }
    }

    internal class WMIPerfDiskPhysicalDiskSnapshots : WMIPerfRawDataSnapshots<WMIPerfDiskPhysicalDisk>
    {
        public uint AvgDiskTransfersPerSec()
        {
            // For example, 6000 transfers counted over 30 seconds gives 200; the result is 0 until
            // two samples span time.
            return (uint)Math.Round(Rate(d => d.DiskTransfersPerSec));
        }
    }
}
