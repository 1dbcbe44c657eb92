/*
 * Collects per-NUMA-node counters. Each table passed to AddSnapshot becomes a new
 * NUMANodeCountersSnapshot added to Snapshots. The table's rows are then appended as typed
 * NUMANodeCounters before the base class receives the table.
 */
namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
    using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
    using Melretro.BelreTor.AnalysisEngine.Batches;
    using Melretro.BelreTor.AnalysisEngine.Snapshot.SQL;
    using System.Collections.Generic;
    using System.Data;
    using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;

    internal class NUMANodeCountersCollector : NamedValuesCollectorBase
    {
        /// <summary>
        /// Never cleared, so it gathers rows from every table added. Two samples of 4 nodes each
        /// leave 8 entries.
        /// </summary>
        private List<Melretro.BelreTor.AnalysisEngine.Snapshot.SQL.NUMANodeCounters> _numaNodes = new List<Melretro.BelreTor.AnalysisEngine.Snapshot.SQL.NUMANodeCounters>();
        private NUMANodeCountersSnapshot _snapshot;

        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public IEnumerable<Melretro.BelreTor.AnalysisEngine.Snapshot.SQL.NUMANodeCounters> NumaNodeCountersList { get { return _numaNodes; } }

        public NUMANodeCountersCollector(ServerVersion ver, int interval, int max) :
            base(BatchFinder.GetBatch("NUMANodeCounters", ver), interval, max)
        {
        }

        public override string GetNonObfuscatedClassName()
        { return "NUMANodeCountersCollector"; }

        protected override void AddSnapshot(DataTable dt)
        {
            // Built from ConnectionInfo, while the deadlock and long-running-job collectors build
            // theirs from ServerName.
            _snapshot = new NUMANodeCountersSnapshot(this.ConnectionInfo);
            _snapshot.NUMANodeCounters = dt;

            // add to our list of snapshots
            Snapshots.Add(_snapshot);

            foreach (DataRow dr in dt.Rows)
            {
                _numaNodes.Add(new Melretro.BelreTor.AnalysisEngine.Snapshot.SQL.NUMANodeCounters(dr));
            }

            base.AddSnapshot(dt);
        }
    }
}
