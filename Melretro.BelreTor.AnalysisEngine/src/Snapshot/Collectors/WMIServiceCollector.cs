/*
 * Collects Win32_Service objects through the enumerating WMI base and turns each one into a
 * WMIService. Every batch appends one row per service (name, process id, state) to a single
 * console-log table made in the constructor, so rows pile up across batches, and that snapshot is
 * then added to Snapshots. Samples are also grouped under a "name (pid)" key, so callers can look
 * services up by name prefix or ask whether a named service is running.
 */
using System;
using System.Collections.Generic;
using System.Data;

using BBS.TracerX;

using Melretro.BelreTor.AnalysisEngine.Batches;
using Melretro.BelreTor.AnalysisEngine.Snapshot.WMI;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    internal class WMIServiceCollector : EnumWMICollectorBase
    {
        /// <summary>
        /// Built once and never replaced, so its table holds rows from every call to AddSnapshot.
        /// </summary>
        private WmiServiceSnapshot _snapshot;
        public WMIServiceCollector(ServerVersion ver, int interval, int max)
            : base(ver, "Win32_Service", 
            WMIService.GetPropNames(), interval, max) 
        {
            _snapshot = new WmiServiceSnapshot(ServerName);

        }

        public override string GetNonObfuscatedClassName()
        {
            return "WMIServiceCollector";
        }

        /// <summary>
        /// Keyed by service name plus process id, so a service seen under a new process id gets a
        /// second group.
        /// </summary>
        private Dictionary<string, WMIServiceSnapshots> _services = new Dictionary<string, WMIServiceSnapshots>();
        protected override void AddSnapshot(List<WMIObjectProperties> wmiObjects)
        {
            WMIService s = null;
            WMIServiceSnapshots services = null;
            string name = string.Empty;
            int i = _snapshot.WmiService.Rows.Count;// used for extracting WMIService through snapshot table(WMIServiceSnapshot).

            foreach (WMIObjectProperties wop in wmiObjects)
            {
                s = new WMIService(wop);

                // Adding the processes to the _snapshot console log table.
                DataRow rw = _snapshot.WmiService.NewRow();
                _snapshot.WmiService.Rows.Add(rw);

                // Writes through index i rather than through rw. i starts at the row count taken
                // before the loop and grows by one with each Add, so it points at the row just
                // added.
                _snapshot.WmiService.Rows[i]["Name"] = s.Name;
                _snapshot.WmiService.Rows[i]["ProcessId"] = s.ProcessId;
                _snapshot.WmiService.Rows[i]["State"] = s.State;

                ++i;

                // For example, Name "Spooler" with ProcessId 1234 gives the key "Spooler (1234)".
                name = string.Format("{0} ({1})", s.Name, s.ProcessId);

                LogDebug(s.ToString() );

                if (!_services.TryGetValue(name, out services))
                {
                    _services.Add(name, services = new WMIServiceSnapshots());
                }
                services.Add(s);
            }
            base.AddSnapshot(wmiObjects);
            Snapshots.Add(_snapshot);
        }

        public IEnumerable<WMIService> ServicesThatStartWith(string name)
        {
            foreach (WMIServiceSnapshots svc in _services.Values)
            {
                // Prefix match that ignores case. A null name throws once a non-empty group is
                // reached. Only the first sample of each matching group is yielded.
                if (svc != null && svc.Count > 0 && svc.Name.ToLower().StartsWith(name.ToLower()))
                {
                    yield return svc[0];
                }
            }
        }

        public bool IsRunning(string name)
        {
            foreach (WMIServiceSnapshots svc in _services.Values)
            {
                if (string.Compare(svc.Name, name, true) == 0 && svc.IsRunning)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
