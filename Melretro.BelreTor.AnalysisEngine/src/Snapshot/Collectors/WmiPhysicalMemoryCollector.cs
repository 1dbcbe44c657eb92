/*
 * Enumerates installed memory modules. On each non-empty result it rebuilds the in-memory module
 * list, logs the summed capacity and each module, and appends one row per module to a snapshot
 * table that accumulates across calls. TotalCapacity always reflects the most recent non-empty
 * enumeration.
 */
using System.Collections.Generic;

using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.BelreTor.AnalysisEngine.Snapshot.WMI;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    internal class WMIPhysicalMemoryCollector : EnumWMICollectorBase
    {
        private WmiPhysicalMemorySnapshot _snapshot;
        /// <summary>
        /// Sums Capacity over the current module list and skips null entries. It returns 0 before
        /// the first non-empty enumeration.
        /// </summary>
        public ulong TotalCapacity
        {
            get
            {
                ulong cap = 0;
                foreach (WMIPhysicalMemory mem in _mem)
                {
                    if (null != mem)
                    {
                        cap += mem.Capacity;
                    }
                }
                return cap;
            }
        }
        private List<WMIPhysicalMemory> _mem = new List<WMIPhysicalMemory>();
        public WMIPhysicalMemoryCollector(ServerVersion ver, int interval, int max) : 
            base(ver, "Win32_PhysicalMemory", 
            WMIPhysicalMemory.GetPropNames(), interval, max)
        {
            _snapshot = new WmiPhysicalMemorySnapshot(base.ServerName);
        }

        public override string GetNonObfuscatedClassName()
        {
            return "WMIPhysicalMemoryCollector";
        }
        protected override void AddSnapshot(List<WMIObjectProperties> wmiObjects)
        {
            // An empty result returns before anything changes, so the previous module list stays,
            // no snapshot is added and the base method is not called.
            if (wmiObjects.Count <= 0)
            {
                return;
            }
            // Cleared so that capacity counts only this enumeration and modules from earlier calls
            // are not added twice.
            _mem.Clear();
            int i = _snapshot.WmiPhysicalMemory.Rows.Count;
            foreach (WMIObjectProperties prop in wmiObjects)
            {
                _mem.Add(new WMIPhysicalMemory(prop));
            }
            // Logged after the list is rebuilt, so the total matches the modules about to be
            // written.
            LogInfo(string.Format ("TotalCapacity:{0}", TotalCapacity));
            foreach (WMIPhysicalMemory dev in _mem)
            {
                if (null != dev)
                {
                    var r = _snapshot.WmiPhysicalMemory.NewRow();
                    _snapshot.WmiPhysicalMemory.Rows.Add(r);
                    _snapshot.WmiPhysicalMemory.Rows[i]["Capacity"] = dev.Capacity;
                    _snapshot.WmiPhysicalMemory.Rows[i]["Caption"] = dev.Caption;
                    ++i;
                    LogInfo(dev.ToString());
                }
            }
            base.AddSnapshot(wmiObjects);
            Snapshots.Add(_snapshot);
        }
    }
}
