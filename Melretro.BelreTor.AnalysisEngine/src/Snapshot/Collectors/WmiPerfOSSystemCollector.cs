/*
 * Collects the singleton OS system raw counter object. Each reading feeds a running series that
 * backs the processor-queue and context-switch properties, and it also gets a new snapshot holding
 * just that reading's table.
 */
using System.Data;

using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.BelreTor.AnalysisEngine.Snapshot.WMI;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    internal class WMIPerfOSSystemCollector : WmiNamedValuesCollectorBase
    {
        private WmiPerfOSSystemSnapshot _snapshot;
        /// <summary>
        /// Holds every reading since construction, and both public properties are computed from it.
        /// </summary>
        private WMIPerfOSSystemSnapshots _snapshots = new WMIPerfOSSystemSnapshots();
        public WMIPerfOSSystemCollector(ServerVersion ver, int interval, int max) :
            base(ver, "Win32_PerfRawData_PerfOS_System=@",
            WMIPerfOSSystem.GetPropNames(), false, interval, max)
        {
            // Overwritten on the first AddSnapshot call, since each call builds its own snapshot.
            _snapshot = new WmiPerfOSSystemSnapshot(base.ServerName);
        }
        public double AvgProcessorQueueLength
        {
            get
            {
                return _snapshots.AvgProcessorQueueLength;
            }
        }
        public uint ContextSwitchesPerSec
        {
            get 
            {
                return _snapshots.ContextSwitchesPerSec;
            }
        }
        public override string GetNonObfuscatedClassName()
        {
            return "WMIPerfOSSystemCollector";
        }

        protected override void AddSnapshot(DataTable dt)
        {
            // One reading per call feeds the averages and gets a snapshot of its own table.
            _snapshots.Add (new WMIPerfOSSystem (dt));
            _snapshot = new WmiPerfOSSystemSnapshot(base.ServerName);
            _snapshot.WmiPerfOSSystem = dt;
            Snapshots.Add (_snapshot);
            base.AddSnapshot(dt);
        }
    }
}
