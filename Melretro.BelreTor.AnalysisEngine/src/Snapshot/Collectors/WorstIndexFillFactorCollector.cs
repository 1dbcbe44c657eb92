/*
 * Runs the version-specific GetWorstFillFactorIndexes batch and turns each result row into a
 * WorstDatabaseFillFactorSnapshot. Each result replaces the previous list, so Find only searches
 * the latest run. The raw table is published as a new snapshot tied to the connection.
 */
using System;
using System.Collections.Generic;
using Melretro.BelreTor.AnalysisEngine.Batches;
using Melretro.BelreTor.AnalysisEngine.Snapshot.SQL;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using System.Data;
using System.Linq;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    internal class WorstIndexFillFactorCollector : NamedValuesCollectorBase
    {
        private WorstFillFactorIndexesSnapshot _snapshot;
        private List<WorstDatabaseFillFactorSnapshot> _indexes = new List<WorstDatabaseFillFactorSnapshot>();

        public WorstIndexFillFactorCollector(ServerVersion ver, int interval, int max)
            : base(BatchFinder.GetBatch("GetWorstFillFactorIndexes", ver), interval, max)
        { }

        public override string GetNonObfuscatedClassName()
        {
            return "WorstIndexFillFactorCollector";
        }

        public IEnumerable<WorstDatabaseFillFactorSnapshot> Find(Func<WorstDatabaseFillFactorSnapshot, bool> predicate)
        {
            // Where is lazy: the predicate runs over the live list when the result is enumerated,
            // not when Find is called.
            return _indexes.Where(predicate);
        }

        protected override void AddSnapshot(DataTable dt)
        {
            // Cleared first so rows from an earlier run never mix with the current one.
            _indexes.Clear();
            WorstDatabaseFillFactorSnapshot snap;
            foreach (DataRow dr in dt.Rows)
            {
                snap = new WorstDatabaseFillFactorSnapshot(dr);
                _indexes.Add(snap);
            }
            base.AddSnapshot(dt);
            _snapshot = new WorstFillFactorIndexesSnapshot(ConnectionInfo);
            _snapshot.WorstFillFactorIndexes = dt;
            Snapshots.Add(_snapshot);
        }
    }
}
