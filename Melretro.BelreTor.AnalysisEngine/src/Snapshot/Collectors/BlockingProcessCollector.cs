/*
 * Keeps one BlockingProcess per spid, holding the largest waittime seen in any batch result so
 * far. The base class loads each result into a DataTable and calls AddSnapshot. AddSnapshot stores
 * the raw table as a snapshot, merges its rows into the dictionary, and then passes the table to
 * the base implementation.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Metrics;
using Melretro.BelreTor.AnalysisEngine.Batches;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    internal class BlockingProcessCollector : NamedValuesCollectorBase
    {
        /// <summary>
        /// Keyed by spid and kept across calls, so entries build up over successive results;
        /// nothing here removes one except to replace it.
        /// </summary>
        private Dictionary<int, BlockingProcess> _blockers = new Dictionary<int, BlockingProcess>();

        public int BlockingProessCount
        {
            get
            {
                return _blockers.Count;
            }
        }

        public IEnumerable<BlockingProcess> BlockingProcesses
        {
            get
            {
                return _blockers.Values;
            }
        }
        public BlockingProcessCollector(ServerVersion ver, int interval, int max)
            : base(BatchFinder.GetBatch("BlockingProcesses", ver), interval, max)
        { }

        public override String GetNonObfuscatedClassName()
        {
            return "BlockingProcessCollector";
        }

        protected override void AddSnapshot(DataTable dt)
        {
            Snapshots.Add(new BlockingProcessSnapshot(ServerName) { BlockingProcess = dt });
            BlockingProcess bp;
            int s;
            long wait;
            foreach (DataRow dr in dt.Rows)
            {
                s = DataHelper.ToInt32(dr, "spid");
                // For a known spid, the entry is replaced only on a strictly larger wait. For
                // example, if 100 is stored, a row with 250 replaces it, while 80 or an equal 100
                // skips the row through continue.
                if (_blockers.TryGetValue(s, out bp))
                {
                    wait = DataHelper.ToLong(dr, "waittime");
                    if (wait > bp.BlockedWait)
                    {
                        _blockers.Remove(s);
                    }
                    else
                    { continue; }
                }
                // Reached for a spid not seen before, or right after a smaller entry was removed
                // above. A repeated spid in the same table is merged the same way.
                bp = new BlockingProcess() { BlockedWait = DataHelper.ToLong(dr, "waittime") };
                _blockers.Add(s, bp);
            }

            base.AddSnapshot(dt);
        }

    }
}
