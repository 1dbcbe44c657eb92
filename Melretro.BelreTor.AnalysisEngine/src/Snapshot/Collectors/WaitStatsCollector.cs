/*
 * Collects server wait statistics and answers whether given wait types are among the highest.
 * CommandComplete hands the reader to AddSnapshot, which takes an AsOf time from the first result
 * set and wait rows from the second. It records those rows in a WaitStatisticsSnapshot and adds a
 * WaitStats entry to the WaitStatsSnapshots series. Stats derives the difference across that
 * series on first read and keeps it. IsWaitHigh first checks the top five waits of that
 * difference, then compares a wait's time against a percentage of the total wait time.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Collections.Generic;

using Melretro.BelreTor.Common;
using Melretro.BelreTor.AnalysisEngine.Batches;
using Melretro.BelreTor.AnalysisEngine.Snapshot.SQL;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using DataHelper = Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers.DataHelper;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    internal class WaitStatsCollector : SqlCollector
    {
        #region Properties

        /// <summary>
        /// Computed from every WaitStats added so far on the first read, then returned unchanged on
        /// every later read, because AddSnapshot does not clear _stats.
        /// </summary>
        public WaitStats Stats
        {
            get
            {
                if (null == _stats)
                {
                    _stats = _snapshots.GetDifference();
                }
                return _stats;
            }
        }
        #endregion // properties

        #region Private Variables

        /// <summary>
        /// Series of WaitStats, one for each command that reached the wait rows; Stats derives its
        /// difference from this series.
        /// </summary>
        private WaitStatsSnapshots _snapshots = new WaitStatsSnapshots();
        private WaitStats _stats = null;
        WaitStatisticsSnapshot _snapshot;

        #endregion
        
        #region Public Methods

        public WaitStatsCollector(ServerVersion ver, int interval, int max)
            : base(BatchFinder.GetBatch("WaitStats", ver), interval, max)
        {
        }
        
        public override string GetNonObfuscatedClassName()
        {
            return "WaitStatsCollector";
        }

        #endregion // methods
        #region Overrides

        /// <summary>
        /// Errors are passed to HandleError and not rethrown. A failure part-way through adds
        /// nothing to Snapshots or the series for this command.
        /// </summary>
        protected override void CommandComplete(SqlDataReader rd, long ellapsed)
        {
            try
            {
                AddSnapshot(rd);
            }
            catch (Exception e)
            {
                HandleError("WaitStatsCollector.CommandComplete", e);
            }
        }

        #endregion // overrides
        #region Protected Methods

        protected void AddSnapshot(SqlDataReader r)
        {
            _snapshot = new WaitStatisticsSnapshot(ConnectionInfo);

            // The default DateTime remains the AsOf time when the first result set does not start
            // with the literal AsOf.
            DateTime asOf = new DateTime();
            if (null == r)
                return;

            List<WaitInfo> info = new List<WaitInfo>();
            List<Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Metrics.WaitInfo> oldInfo = new List<Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Metrics.WaitInfo>();
            // If the first result set has no row, nothing is recorded, although _snapshot has
            // already been replaced by this point.
            if (!r.Read())
                return;

            if (0 == string.Compare(r[0].ToString(), "AsOf"))
            {
                // An en-US culture is passed for converting column 1, instead of relying on the
                // current culture.
                asOf = DataHelper.ToDateTime(r, 1, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
            }

            // The wait rows are in the second result set; if there is none, nothing is recorded.
            if (!r.NextResult())
                return;

            while (r.Read())
            {
                string wait_type = DataHelper.ToString(r, "wait_type");
                ulong wait_time = DataHelper.ToUInt64(r, "wait_time_ms");
                ulong signal_time = DataHelper.ToUInt64(r, "signal_wait_time_ms");

                // Each row is written to two lists of different WaitInfo types: info feeds the
                // WaitStats series and oldInfo feeds the snapshot.
                info.Add(new WaitInfo()
                {
                    Type = wait_type,
                    Time = wait_time,
                    SignalTime = signal_time
                });
                oldInfo.Add(new Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Metrics.WaitInfo()
                {
                    Type = wait_type,
                    Time = wait_time,
                    SignalTime = signal_time
                });
            }

            _snapshot.WaitInfo = oldInfo;
            Snapshots.Add(_snapshot);
            _snapshots.Add(new WaitStats(asOf, info));
        }


        #endregion // custom methods

        #region WaitStats

        public bool IsWaitHigh(string wt, int threshold)
        {
            return IsWaitHigh(wt, threshold, false);
        }

        public bool IsWaitHigh(string[] wt, int threshold)
        {
            return IsWaitHigh(wt, threshold, false);
        }

        public bool IsWaitHigh(string wt, int threshold, bool startsWith)
        {
            return IsWaitHigh(new string[] { wt }, threshold, startsWith);
        }

        /// <summary>
        /// Example with threshold 10: a wait outside the top five, with 1,200 ms of a 10,000 ms
        /// total, passes because 1,200 &gt;= 10,000 * 0.10 = 1,000.
        /// </summary>
        public bool IsWaitHigh(string[] wt, int threshold, bool startsWith)
        {
            foreach (WaitInfo wi in Stats.Top(5))
            {
                // With startsWith set, a prefix match returns true; if the prefix does not match,
                // the exact comparison below is still tried.
                if (startsWith && WaitStats.StartsWith(wi.Type, wt))
                {
                    this.LogDebug(String.Format("{0} is one of the Top waits!", wi.ToString()));
                    return true;
                }
                if (WaitStats.Compare(wi.Type, wt))
                {
                    this.LogDebug(String.Format("{0} is one of the Top waits!", wi.ToString()));
                    return true;
                }
            }

            // A threshold of 0 or less skips the percentage check, so only the top five decide.
            if (threshold > 0)
            {
                WaitInfo w = Stats.GetWaitInfo(wt, startsWith);
                if (null != w)
                {
                    // Both times must be positive. Without this, a zero total would let a zero
                    // wait pass, since 0 >= 0.
                    if ((0 < w.Time) && (0 < Stats.TotalWaitTime) 
                        && ((double)w.Time >= ((double)Stats.TotalWaitTime * ((double)threshold/100.0))))
                    {
                        LogDebug(String.Format("{0} exceeds the {1}% threshold of {2}!",
                            w.ToString(), threshold, Stats.TotalWaitTime));
                        return true;
                    }
                }
            }

            this.LogDebug(String.Format("{0} is not one of the high waits based on the top 5 waits or the {1}% threshold.",
                String.Join(" or ", wt), threshold));
            return false;
        }

        #endregion
    }
}
