/*
 * Reads the Win32_Processor objects of each run, keeps them as the current processor list, and
 * appends one row per processor to a single snapshot table. The totals are sums over that current
 * list, which has one entry per socket, so they reflect the newest run only.
 */
using System.Collections.Generic;
using System.Data;

using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.BelreTor.AnalysisEngine.Snapshot.WMI;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    /// <summary>
    /// Reads the machine's processors (Win32_Processor): clock speed and logical processors,
    /// summed over the sockets.
    /// </summary>
    internal class WMIProcessorCollector : EnumWMICollectorBase
    {
        private WmiProcessorSnapshot _snapshot;
        private List<WMIProcessor> _processors = new List<WMIProcessor>();

        public WMIProcessorCollector(ServerVersion ver, int interval, int max)
            : base(ver, "Win32_Processor", WMIProcessor.GetPropNames(), interval, max)
        {
            _snapshot = new WmiProcessorSnapshot(ServerName);
        }

        public uint TotalMaxClockSpeed
        {
            get
            {
                uint total = 0;
                // Speeds are summed per socket: two sockets at 2400 MHz each give 4800.
                _processors.ForEach(p => total += p.MaxClockSpeed);
                return total;
            }
        }

        public uint TotalNumberOfLogicalProcessors
        {
            get
            {
                uint total = 0;
                // Two sockets with 8 logical processors each give 16; an empty list gives 0.
                _processors.ForEach(p => total += p.NumberOfLogicalProcessors);
                return total;
            }
        }

        public override string GetNonObfuscatedClassName()
        {
            return "WMIProcessorCollector";
        }

        /// <summary>
        /// Each run replaces the processors read before.
        /// </summary>
        protected override void AddSnapshot(List<WMIObjectProperties> wmiObjects)
        {
            // ConvertAll builds a new list, so processors read in an earlier run drop out of the
            // totals while their rows stay in the snapshot table.
            _processors = wmiObjects.ConvertAll(wop => new WMIProcessor(wop));
            foreach (WMIProcessor p in _processors)
            {
                DataRow row = _snapshot.WmiProcessor.NewRow();
                row["Name"] = p.Name;
                row["MaxClockSpeed"] = p.MaxClockSpeed;
                row["NumberOfLogicalProcessors"] = p.NumberOfLogicalProcessors;
                _snapshot.WmiProcessor.Rows.Add(row);
            }
            Snapshots.Add(_snapshot);
            base.AddSnapshot(wmiObjects);
        }
    }
}
