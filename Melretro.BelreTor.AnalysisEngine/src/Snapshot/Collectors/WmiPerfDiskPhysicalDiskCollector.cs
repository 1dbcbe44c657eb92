/*
 * Collects physical-disk raw performance counters, one WMI instance per disk, into a snapshot
 * table created in the constructor, so rows pile up across calls. Each AddSnapshot call writes a
 * row per instance and also files the reading under its disk name for averaging.
 * GetAvgDiskTransfersPerSec then reads those per-name series.
 */
using System.Collections.Generic;

using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.BelreTor.AnalysisEngine.Snapshot.WMI;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    internal class WMIPerfDiskPhysicalDiskCollector : EnumWMICollectorBase
    {
        private WmiPerfDiskPhysicalDiskSnapshot _snapshot;

        /// <summary>
        /// Keyed by the instance Name. A series is created on a name's first reading, and entries
        /// are never removed.
        /// </summary>
        Dictionary<string, WMIPerfDiskPhysicalDiskSnapshots> _disks = new Dictionary<string, WMIPerfDiskPhysicalDiskSnapshots>();
        public WMIPerfDiskPhysicalDiskCollector(ServerVersion ver, int interval, int max)
            : base(ver, "Win32_PerfRawData_PerfDisk_PhysicalDisk", 
            WMIPerfDiskPhysicalDisk.GetPropNames(), interval, max)
        {
            _snapshot = new WmiPerfDiskPhysicalDiskSnapshot(base.ServerName);
        }

        public override string GetNonObfuscatedClassName()
        {
            return "WMIPerfDiskPhysicalDiskCollector";
        }

        /// <summary>
        /// Returns 0 both for a name never seen and for a null entry. Otherwise the figure comes
        /// from that disk's accumulated series.
        /// </summary>
        internal uint GetAvgDiskTransfersPerSec(string disk)
        {
            WMIPerfDiskPhysicalDiskSnapshots t;
            if (_disks.TryGetValue(disk, out t))
            {
                if (null == t)
                {
                    return 0;
                }
                return t.AvgDiskTransfersPerSec();
            }
            return 0;
        }
        protected override void AddSnapshot(List<WMIObjectProperties> wmiObjects)
        {
            WMIPerfDiskPhysicalDiskSnapshots t = null;
            // Starts at the existing row count because the table keeps rows from earlier calls.
            // With 3 rows present, the first new reading is written at index 3.
            int index = _snapshot.WmiPerfDiskPhysicalDisk.Rows.Count;
            foreach (WMIObjectProperties prop in wmiObjects)
            {
                WMIPerfDiskPhysicalDisk d = new WMIPerfDiskPhysicalDisk(prop);
                var r = _snapshot.WmiPerfDiskPhysicalDisk.NewRow();
                _snapshot.WmiPerfDiskPhysicalDisk.Rows.Add(r);
                _snapshot.WmiPerfDiskPhysicalDisk.Rows[index]["Name"] = d.Name;
                _snapshot.WmiPerfDiskPhysicalDisk.Rows[index]["Frequency_Sys100NS"] = d.Frequency_Sys100NS;
                _snapshot.WmiPerfDiskPhysicalDisk.Rows[index]["DiskTransfersPerSec"] = d.DiskTransfersPerSec;
                _snapshot.WmiPerfDiskPhysicalDisk.Rows[index]["Timestamp_Sys100NS"] = d.Timestamp_Sys100NS;
                ++index;
 
                // The first reading for a disk creates its series, and later readings are appended
                // to it.
                if (!_disks.TryGetValue(d.Name, out t))
                {
                    t = new WMIPerfDiskPhysicalDiskSnapshots();
                    _disks.Add(d.Name, t);
                }
                t.Add(d);
            }
            Snapshots.Add(_snapshot);
            base.AddSnapshot(wmiObjects);
        }
    }
}
