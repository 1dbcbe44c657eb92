/*
 * Collects long-running SQL job rows. Each table passed to AddSnapshot gets its own
 * LongRunningJobSnapshot, which is added to Snapshots. The typed LongRunningJob list is rebuilt
 * from that table alone before the base class also receives the table.
 */
namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
    using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
    using Melretro.BelreTor.AnalysisEngine.Batches;
    using System.Collections.Generic;
    using System.Data;
    using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;

    internal class LongRunningJobsCollector : NamedValuesCollectorBase
    {
        /// <summary>
        /// Reflects only the latest table, because AddSnapshot clears it before refilling.
        /// </summary>
        private List<Melretro.BelreTor.AnalysisEngine.Snapshot.SQL.LongRunningJob> _jobs = new List<Melretro.BelreTor.AnalysisEngine.Snapshot.SQL.LongRunningJob>();
        private Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots.LongRunningJobSnapshot _snapshot;

        public int LongRunningJobCount { get { return _jobs.Count; } }

        public IEnumerable<Melretro.BelreTor.AnalysisEngine.Snapshot.SQL.LongRunningJob> LongRunningJobs { get { return _jobs; } }


        public LongRunningJobsCollector(ServerVersion ver, int interval, int max) :
            base(BatchFinder.GetBatch("LongRunningJobs", ver), interval, max)
        {
            // Gives _snapshot a value before the first table arrives. AddSnapshot replaces it with
            // a new snapshot for each table.
            _snapshot = new LongRunningJobSnapshot(this.ServerName);
        }

        public override string GetNonObfuscatedClassName()
        { return "LongRunningJobsCollector"; }

        protected override void AddSnapshot(DataTable dt)
        {
            // A new snapshot for each table, so an earlier sample keeps its own rows.
            _snapshot = new LongRunningJobSnapshot(this.ServerName);
            _snapshot.LongRunningJob = dt;
            // For example, a first table of 5 rows and then a second of 2 leaves
            // LongRunningJobCount at 2, while Snapshots holds both samples.
            _jobs.Clear();
            foreach (DataRow dr in dt.Rows)
            {
                Melretro.BelreTor.AnalysisEngine.Snapshot.SQL.LongRunningJob longRunningJob = new Melretro.BelreTor.AnalysisEngine.Snapshot.SQL.LongRunningJob(dr);
                _jobs.Add(longRunningJob);
            }
            Snapshots.Add(_snapshot);
            // Called last, after this class has recorded its own snapshot.
            base.AddSnapshot(dt);
        }

    }
}
