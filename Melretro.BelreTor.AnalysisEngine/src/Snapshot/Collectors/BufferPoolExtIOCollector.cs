/*
 * Runs the BufferPoolExtIO batch for the server version and reads a state value and then counter
 * values from its two result sets. Counter values are kept across every collection so callers can
 * ask for their mean or whether a sustained spike occurred. Each CommandComplete call builds a
 * fresh snapshot from the reader and appends it to Snapshots; any exception goes to HandleError
 * instead of propagating. Counter values are recorded only when the state from the first result
 * set is above zero. The spike check divides by the interval given to the constructor, so that
 * interval must be in the same unit as IOSpikeTimeInterval.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using Melretro.BelreTor.AnalysisEngine.Batches;
using Melretro.BelreTor.AnalysisEngine.Helpers;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using System.Collections.Generic;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    internal class BufferPoolExtIOCollector : SqlCollector
    {
        #region Constants
        /// <summary>
        /// A counter value at or above this counts toward a spike.
        /// </summary>
        const int IOSpikeLimit = 20;
        /// <summary>
        /// Length a spike must last; it is divided by _interval to get how many consecutive samples
        /// that is.
        /// </summary>
        const int IOSpikeTimeInterval = 30;
        #endregion
        private BufferPoolExtIOSnapshot _snapshot;

        #region Ctors

        public BufferPoolExtIOCollector(ServerVersion ver, int interval, int max) : base(BatchFinder.GetBatch("BufferPoolExtIO", ver), interval, max)
        {
            // Kept here because FindBufferPoolSpike and AddSnapshot need the interval.
            _interval = interval;
        }

        #endregion

        #region Methods         

        public override string GetNonObfuscatedClassName()
        {
            return "BufferPoolExtIOCollector";
        }

        /// <summary>
        /// Overrides the commandComplete and adds the buffer pool extension I/O snapshot
        /// </summary>
        /// <param name="rd"></param>
        /// <param name="ellapsed">Elapsed time</param>
        
        protected override void CommandComplete(SqlDataReader rd, long ellapsed)
        {
            try
            {
                AddSnapshot(rd);
            }
            catch (Exception ex)
            {
                HandleError("BufferPoolExtIOCollector.CommandComplete", ex);
            }
        }

              
        private int _interval;

        /// <summary>
        /// Accumulates every recorded counter value for the collector's lifetime and is never
        /// cleared here, so the average and the spike check cover all collections so far.
        /// </summary>
        List<int> _counterValues = new List<int>();
        public double AvgBufferPoolExtIO
        {
            get
            {
                // Guards Average, which throws on an empty sequence; with no samples the result is
                // 0.
                if (_counterValues.Count > 0)
                {
                    return _counterValues.Average();
                }
                return 0;
            }
        }
        public bool IsBufferPoolExtIOSpikeExist
        {
            get
            {
                return FindBufferPoolSpike();
            }
        }
        private bool FindBufferPoolSpike()
        {
            bool spikeExist = false;
            // Integer division: with _interval 10 this is 3, so a spike needs 4 consecutive
            // samples (j runs 0 to 3) at or above the limit; with _interval above 30 it is 0 and
            // one such sample suffices.
            int spikeIntervals = IOSpikeTimeInterval/_interval;
            if (_counterValues.Count>spikeIntervals)
            {
                // Each i starts a window of spikeIntervals + 1 samples, and the bound keeps i + j
                // inside the list.
                for (int i = 0; i < _counterValues.Count - spikeIntervals; i++)
                {
                    bool flag = true;
                    for (int j = 0; j <= spikeIntervals; j++)
                    {
                        if (_counterValues[i + j] >= IOSpikeLimit)
                        {
                            flag = true;
                        }
                        else
                        {
                            flag = false;
                            break;
                        }
                    }
                    if (flag == true)
                    {
                        spikeExist = true;
                        break;
                    }
                }
            }
            return spikeExist;
        }
        #endregion

        protected void AddSnapshot(SqlDataReader r)
        {
            _snapshot = new BufferPoolExtIOSnapshot(ConnectionInfo);
            _snapshot.Interval = _interval;
            // If the first result set has several rows, the last row's state wins.
            while (r.Read())
            {
                _snapshot.State = DataHelper.ToInt32(r, "state");
            }
            // The second result set holds the counter rows.
            r.NextResult();
            while (r.Read())
            {
                {
                    int cntr_value = DataHelper.ToInt32(r, "cntr_value");
                    // With a state of zero or less, samples are dropped, leaving the snapshot's
                    // list empty and _counterValues unchanged.
                    if (_snapshot.State > 0)
                    {
                        _snapshot.CurrentValue.Add(cntr_value);
                        _counterValues.Add(cntr_value);
                    }
                }
            }
            Snapshots.Add(_snapshot);
        }
        
    }
}
