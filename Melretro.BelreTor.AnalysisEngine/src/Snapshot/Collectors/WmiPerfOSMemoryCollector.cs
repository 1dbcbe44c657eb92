/*
 * Collects the singleton OS memory raw counter object. Each reading goes into a running series
 * that backs AvgPagesPerSecond and into a fresh snapshot holding only that reading's table.
 */
using System.Data;

using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.BelreTor.AnalysisEngine.Snapshot.WMI;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    internal class WMIPerfOSMemoryCollector : WmiNamedValuesCollectorBase
    {
        private WmiPerfOSMemorySnapshot _snapshot;
        /// <summary>
        /// Accumulates every reading for the life of the collector and is the sole source of
        /// AvgPagesPerSecond.
        /// </summary>
        private WMIPerfOSMemorySnapshots _snapshots = new WMIPerfOSMemorySnapshots();
        public WMIPerfOSMemoryCollector(ServerVersion ver, int interval, int max) :
            base(ver, "Win32_PerfRawData_PerfOS_Memory=@",
            WMIPerfOSMemory.GetPropNames(), false, interval, max)
        {
            // Replaced by a new snapshot on every AddSnapshot call, so this initial object is
            // never filled here.
            _snapshot = new WmiPerfOSMemorySnapshot(base.ServerName);
        }

        public double AvgPagesPerSecond
        {
            get
            {
                return _snapshots.AvgPagesPerSecond;
            }
        }
        public override string GetNonObfuscatedClassName()
        {
            return "WMIPerfOSMemoryCollector";
        }

        protected override void AddSnapshot(DataTable dt)
        {
            // Every call adds one reading to the running average and a snapshot of its own table.
            _snapshots.Add(new WMIPerfOSMemory(dt));
            _snapshot = new WmiPerfOSMemorySnapshot(base.ServerName);
            _snapshot.WmiPerfOSMemory = dt;
            Snapshots.Add(_snapshot);
            base.AddSnapshot(dt);
        }
    }
}
