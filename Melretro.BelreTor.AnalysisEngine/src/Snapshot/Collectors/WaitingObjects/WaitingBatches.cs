/*
 * Counts how often each distinct batch text was seen waiting, together with the program recorded
 * when it was first seen. WaitingBatches keys WaitingBatch entries by batch text, limits distinct
 * texts to 100, and converts them to AffectedBatches.
 */
using System.Data.SqlClient;
using System.Collections.Generic;

using Wintellect.PowerCollections;
using Melretro.BelreTor.Common.Recommendations;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors.WaitingObjects
{
    internal class WaitingBatch
    {
        public string Batch { get; set; }

        public int Count { get; set; }

        public string Program { get; set; }
    }

    internal class WaitingBatches
    {
        #region Public Methods

        public void Add(string batch, string program)
        {
            WaitingBatch wb = null;
            if (!_batches.TryGetValue(batch, out wb))
            {
                // if the collection grows unreasonably large, we will not follow it further.
                if (_batches.Count >= 100)
                    return;
                wb = new WaitingBatch() { Batch = batch, Program = program };
                _batches[batch] = wb;
            }
            // A known batch still gains a count after the limit is reached; only new texts are
            // dropped. Program keeps its first value.
            wb.Count++;
        }

        public void Add(WaitingBatches batches)
        {
            if (null == batches)
                return;
            
            foreach (WaitingBatch wb in batches._batches.Values)
            {
                // Each source batch is added once, so the target gains 1 per batch rather than the
                // source's Count. For example, a batch seen 5 times in the source raises the
                // target by 1.
                Add(wb.Batch, wb.Program);
            }
        }

        public AffectedBatches GetAffectedBatches()
        {
            AffectedBatches ab = new AffectedBatches();
            foreach (WaitingBatch wb in _batches.Values)
            {
                ab.Add(new AffectedBatch(wb.Program, wb.Batch));
            }
            return ab;
        }

        #endregion // methods

        #region Private Variables

        Dictionary<string, WaitingBatch> _batches = new Dictionary<string, WaitingBatch>();

        #endregion // member variables
    }
}
