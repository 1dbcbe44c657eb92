/*
 * Enumerates running processes and writes one row per process into a snapshot table that keeps
 * rows from every call. The process list exposed by Processes and searched by GetProcessById is
 * replaced on each call, so lookups see only the latest enumeration.
 */
using System.Collections.Generic;

using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.BelreTor.AnalysisEngine.Snapshot.WMI;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    internal class WMIProcessCollector : EnumWMICollectorBase
    {
        private WmiProcessSnapshot _snapshot;
        /// <summary>
        /// Returns the current list object. A caller holding it keeps the earlier list after the
        /// next call assigns a new one.
        /// </summary>
        public IEnumerable<WMIProcess> Processes
        {
            get
            {
                return _processes;
            }
        }

        private List<WMIProcess> _processes = new List<WMIProcess>();
        public WMIProcessCollector(ServerVersion ver, int interval, int max) : 
            base(ver, "Win32_Process", 
            WMIProcess.GetPropNames(), interval, max)
        {
            _snapshot = new WmiProcessSnapshot(base.ServerName);
        }

        public override string GetNonObfuscatedClassName()
        {
            return "WMIProcessCollector";
        }
        protected override void AddSnapshot(System.Collections.Generic.List<Melretro.BelreTor.AnalysisEngine.Snapshot.WMI.WMIObjectProperties> wmiObjects)
        {
            // A new list is assigned rather than cleared, with capacity preset to the instance
            // count.
            _processes = new List<WMIProcess>(wmiObjects.Count);
            WMIProcess p;
            // Writing starts after the existing rows, since the table accumulates across calls.
            int index = _snapshot.WmiProcess.Rows.Count;
            foreach (WMIObjectProperties prop in wmiObjects)
            {
                p = new WMIProcess(prop);
                var r = _snapshot.WmiProcess.NewRow();
                _snapshot.WmiProcess.Rows.Add(r);
                _snapshot.WmiProcess.Rows[index]["Name"] = p.Name;
                _snapshot.WmiProcess.Rows[index]["CommandLine"] = p.CommandLine;
                _snapshot.WmiProcess.Rows[index]["Priority"] = p.Priority;
                _snapshot.WmiProcess.Rows[index]["ProcessId"] = p.ProcessId;
                _snapshot.WmiProcess.Rows[index]["WorkingSetSize"] = p.WorkingSetSize;
                _snapshot.WmiProcess.Rows[index]["ThreadCount"] = p.ThreadCount;
                ++index;
                LogDebug("Process: " + p.ToString());
                _processes.Add(p);
            }
            base.AddSnapshot(wmiObjects);
            Snapshots.Add(_snapshot);
        }
        /// <summary>
        /// Does a linear search of the latest list and returns the first process with a matching
        /// id, or null when none matches or no list exists.
        /// </summary>
        public WMIProcess GetProcessById(uint id)
        {
            if (null == _processes)
            {
                return null;
            }
            WMIProcess p = null;
            foreach (WMIProcess proc in _processes)
            {
                if (null != proc && id == proc.ProcessId)
                {
                    p = proc;
                    break;
                }
            }
            return p;
        }
    }
}
