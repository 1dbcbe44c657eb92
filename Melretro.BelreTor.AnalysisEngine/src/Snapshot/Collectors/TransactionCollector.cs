/*
 * Tracks the open transactions reported by the LongRunningTransactions batch, keyed by the pair of
 * transaction id and session id. Each result table updates the map: a transaction seen again
 * replaces its earlier entry, and transactions missing from later tables stay in it.
 * OpenTransactionCount and OpenTransactions read that accumulated map. A single
 * TransactionSnapshot is created in the constructor and reused, with its table replaced on every
 * call and the same instance added to Snapshots each time.
 */
using System.Collections.Generic;
using System.Data;
using Melretro.BelreTor.Common;
using Melretro.BelreTor.AnalysisEngine.Snapshot.SQL;
using Melretro.BelreTor.AnalysisEngine.Batches;
using Wintellect.PowerCollections;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    internal class TransactionCollector : NamedValuesCollectorBase
    {
        #region Fields

        /// <summary>
        /// Keyed by (TID, SPID), so the same transaction id seen on two sessions gives two separate
        /// entries.
        /// </summary>
        private Dictionary<Pair<long, int>, OpenTransaction> _transactions
            = new Dictionary<Pair<long, int>, OpenTransaction>();
        private TransactionSnapshot _snapshot;

        #endregion // member variables

        #region Properties

        public int OpenTransactionCount
        {
            get { return _transactions.Count; }
        }

        public IEnumerable<OpenTransaction> OpenTransactions
        {
            get { return _transactions.Values; }
        }

        #endregion // properties

        #region Constructors

        public TransactionCollector(ServerVersion ver, int interval, int max)
            : base(BatchFinder.GetBatch("LongRunningTransactions", ver), interval, max)
        {
            _snapshot = new TransactionSnapshot(ServerName);
        }

        #endregion // construction

        #region Overrides

        public override string GetNonObfuscatedClassName()
        {
            return "TransactionCollector";
        }

        protected override void AddSnapshot(DataTable dt)
        {
            _snapshot.Transaction = dt;
            foreach (DataRow row in dt.Rows)
            {
                OpenTransaction t = new OpenTransaction(row);
                Pair<long, int> p = new Pair<long, int>(t.TID, t.SPID);
                // Removing and then adding lets a newer row with the same key replace the old one;
                // Add alone would throw on a duplicate key.
                if (_transactions.ContainsKey(p))
                {
                    _transactions.Remove(p);
                }
                _transactions.Add(p, t);
            }

            base.AddSnapshot(dt);
            Snapshots.Add(_snapshot);
        }

        #endregion // overrides
    }
}
