using System;
using System.Collections.Generic;
using System.Data;

using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.BelreTor.AnalysisEngine.Snapshot.WMI;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    /// <summary>
    /// Reads raw logical disk counters; WMI returns one instance per logical disk plus "_Total",
    /// and each instance's history is kept by that name.
    /// </summary>
    internal class WMIPerfDiskLogicalDiskCollector : EnumWMICollectorBase
    {
        private WmiPerfDiskLogicalDiskSnapshot _snapshot;

        private Dictionary<string, WMIPerfDiskLogicalDiskSnapshots> _disks = new Dictionary<string, WMIPerfDiskLogicalDiskSnapshots>();

        public WMIPerfDiskLogicalDiskCollector(ServerVersion ver, int interval, int max)
            : base(ver, "Win32_PerfRawData_PerfDisk_LogicalDisk", WMIPerfDiskLogicalDisk.GetPropNames(), interval, max)
        {
            _snapshot = new WmiPerfDiskLogicalDiskSnapshot(ServerName);
        }

        public override string GetNonObfuscatedClassName()
        {
            return "WMIPerfDiskLogicalDiskCollector";
        }

        /// <summary>
        /// The average queue length of all disks together ("_Total"); 0 if it was never read.
        /// </summary>
        public double GetAverageDiskQueueLength()
        {
            WMIPerfDiskLogicalDiskSnapshots total;
            return _disks.TryGetValue("_Total", out total) ? total.AvgDiskQueueLength : 0;
        }

        /// <summary>
        /// The highest average queue length of a single disk, and the name of that disk (empty
        /// when there is none).
        /// </summary>
        public double GetHighAverageDiskQueueLength(out string name)
        {
            double high = 0;
            name = string.Empty;
            foreach (KeyValuePair<string, WMIPerfDiskLogicalDiskSnapshots> disk in _disks)
            {
                if (!string.Equals(disk.Key, "_Total", StringComparison.OrdinalIgnoreCase) && disk.Value.AvgDiskQueueLength > high)
                {
                    high = disk.Value.AvgDiskQueueLength;
                    name = disk.Key;
                }
            }
            return high;
        }

        protected override void AddSnapshot(List<WMIObjectProperties> wmiObjects)
        {
            WMIPerfDiskLogicalDiskSnapshots samples;
            foreach (WMIObjectProperties wop in wmiObjects)
            {
                WMIPerfDiskLogicalDisk d = new WMIPerfDiskLogicalDisk(wop);
                DataRow row = _snapshot.WmiPerfDiskLogicalDisk.NewRow();
                row["Name"] = d.Name;
                row["AvgDiskQueueLength"] = d.AvgDiskQueueLength;
                row["Timestamp_Sys100NS"] = d.Timestamp_Sys100NS;
                _snapshot.WmiPerfDiskLogicalDisk.Rows.Add(row);
                if (!_disks.TryGetValue(d.Name, out samples))
                {
                    _disks.Add(d.Name, samples = new WMIPerfDiskLogicalDiskSnapshots());
                }
                samples.Add(d);
            }
            Snapshots.Add(_snapshot);
            base.AddSnapshot(wmiObjects);
        }
    }
}
