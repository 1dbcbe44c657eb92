/*
 * Reads the currently waiting requests returned by the WaitingBatches batch and aggregates them by
 * wait type. AddSnapshot copies each row into a WaitingBatchesSnapshot, except rows from two
 * program names it skips. It counts the batch text under its wait type in _waiting. When the
 * resource description parses as three colon-separated numbers, it records that resource under its
 * wait type in _waitingDatabases. Both dictionaries keep growing across commands.
 * GetWaitingBatches and GetWaitingDatabases either look up one exact wait type directly or merge
 * the entries of every matching wait type into a new collection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using Melretro.BelreTor.Common;

using Melretro.BelreTor.AnalysisEngine.Batches;
using Melretro.BelreTor.AnalysisEngine.Snapshot.SQL;
using Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors.WaitingObjects;
using Wintellect.PowerCollections;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using DataHelper = Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers.DataHelper;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    internal class WaitingBatchesCollector : SqlCollector
    {
        #region Public Methods

        public WaitingBatchesCollector(ServerVersion ver, int interval, int max)
            : base(BatchFinder.GetBatch("WaitingBatches", ver), interval, max)
        {
        }

        public override string GetNonObfuscatedClassName()
        {
            return "WaitingBatchesCollector";
        }

        public WaitingBatches GetWaitingBatches(string wt)
        {
            return GetWaitingBatches(new string[] { wt }, false);
        }

        public WaitingBatches GetWaitingBatches(string[] wt)
        {
            return GetWaitingBatches(wt, false);
        }

        public WaitingBatches GetWaitingBatches(string wt, bool startsWith)
        {
            return GetWaitingBatches(new string[] { wt }, startsWith);
        }

        public WaitingBatches GetWaitingBatches(string[] wt, bool startsWith)
        {
            WaitingBatches wb = null;

            // A single exact type is a direct lookup that returns the stored object itself, or
            // null if that type was never seen. Every other case builds a new merged collection,
            // which is empty when nothing matches.
            if (!startsWith && (1 == wt.Count()))
            {
                _waiting.TryGetValue(wt[0], out wb);
                return wb;
            }

            wb = new WaitingBatches();
            foreach (KeyValuePair<string, WaitingBatches> kvp in _waiting)
            {
                if (startsWith)
                {
                    // With startsWith set, keys are matched by prefix only; unlike IsWaitHigh,
                    // keys that fail the prefix test get no exact comparison.
                    if (WaitStats.StartsWith(kvp.Key, wt))
                        wb.Add(kvp.Value);
                    continue;
                }

                if (WaitStats.Compare(kvp.Key, wt))
                    wb.Add(kvp.Value);
            }
            return wb;
        }

        public WaitingDatabases GetWaitingDatabases(string wt)
        {
            return GetWaitingDatabases(new string[] { wt }, false);
        }

        public WaitingDatabases GetWaitingDatabases(string[] wt)
        {
            return GetWaitingDatabases(wt, false);
        }

        public WaitingDatabases GetWaitingDatabases(string wt, bool startsWith)
        {
            return GetWaitingDatabases(new string[] { wt }, startsWith);
        }

        public WaitingDatabases GetWaitingDatabases(string[] wt, bool startsWith)
        {
            WaitingDatabases wd = null;

            // Uses the same split as GetWaitingBatches: the stored object or null for one exact
            // type, and a new merged WaitingDatabases otherwise.
            if (!startsWith && (1 == wt.Count()))
            {
                _waitingDatabases.TryGetValue(wt[0], out wd);
                return wd;
            }

            wd = new WaitingDatabases();
            foreach (KeyValuePair<string, WaitingDatabases> kvp in _waitingDatabases)
            {
                if (startsWith)
                {
                    if (WaitStats.StartsWith(kvp.Key, wt))
                        wd.Add(kvp.Value);
                    continue;
                }

                if (WaitStats.Compare(kvp.Key, wt))
                    wd.Add(kvp.Value);
            }
            return wd;
        }

        #endregion // methods

        #region Private variables

        /// <summary>
        /// Maps each wait type to the batches seen waiting on it, accumulated over every command so
        /// far; no entry is ever removed.
        /// </summary>
        private Dictionary<string, WaitingBatches> _waiting = new Dictionary<string, WaitingBatches>();
        /// <summary>
        /// Maps each wait type to the database, file and page resources seen waiting on it,
        /// accumulated in the same way.
        /// </summary>
        private Dictionary<string, WaitingDatabases> _waitingDatabases = new Dictionary<string, WaitingDatabases>();
        private WaitingBatchesSnapshot _snapshot;

        #endregion // member variables

        #region Overrides

        /// <summary>
        /// Exceptions go to HandleError. Rows processed before a failure stay in the dictionaries,
        /// but that command's snapshot is not added.
        /// </summary>
        protected override void CommandComplete(SqlDataReader rd, long ellapsed)
        {
            try
            {
                AddSnapshot(rd);
            }
            catch (Exception e)
            {
                HandleError("WaitingBatchesCollector.CommandComplete", e);
            }
        }

        #endregion // overrides

        #region Protected Methods

        protected void AddSnapshot(SqlDataReader r)
        {
            // A new snapshot for each command keeps the raw rows in Snapshots grouped by command.
            _snapshot = new WaitingBatchesSnapshot(ConnectionInfo);

            string
                wait_type,
                text,
                program_name,
                resource_description;

            // Fields are written through Rows[count] rather than through row; the two refer to the
            // same row when the table starts empty, because count equals the number of rows this
            // loop has added.
            int count = 0;

            while (r.Read())
            {
                program_name = DataHelper.ToString(r, "program_name");

                // skip this BelreTor process, when inquiring the waiting batches!!!
                if (!String.IsNullOrEmpty(program_name) &&
                    (program_name.StartsWith("MELRETRO SQL Doctor", StringComparison.InvariantCultureIgnoreCase) ||
                    program_name.StartsWith("SQL diagnostic manager", StringComparison.InvariantCultureIgnoreCase)))
                    continue;

                wait_type = DataHelper.ToString(r, "wait_type");
                text = DataHelper.ToString(r, "text");
                resource_description = DataHelper.ToString(r, "resource_description");

                // add raw data to snapshot
                DataRow row = _snapshot.WaitingBatches.NewRow();
                _snapshot.WaitingBatches.Rows.Add(row);
                _snapshot.WaitingBatches.Rows[count]["program_name"] = program_name;
                _snapshot.WaitingBatches.Rows[count]["wait_type"] = wait_type;
                _snapshot.WaitingBatches.Rows[count]["text"] = text;
                _snapshot.WaitingBatches.Rows[count]["resource_description"] = resource_description;

                count++;

                // add aggregated data to collector
                if (!String.IsNullOrEmpty(text) && !String.IsNullOrEmpty(wait_type))
                {
                    // Reaching this point means both text and wait type are present; rows missing
                    // either one appear only in the raw snapshot.
                    WaitingBatches wb;
                    if (!_waiting.TryGetValue(wait_type, out wb))
                        _waiting.Add(wait_type, wb = new WaitingBatches());
                    wb.Add(text, program_name);
                }

                // A resource is recorded whether or not the text check above passed.
                WaitingResource wr = GetWaitingResource(resource_description);
                if (null != wr)
                {
                    WaitingDatabases wd;
                    if (!_waitingDatabases.TryGetValue(wait_type, out wd))
                        _waitingDatabases.Add(wait_type, wd = new WaitingDatabases());
                    wd.Add(wr);
                }
            }
            Snapshots.Add(_snapshot);
        }

        #endregion // custom methods

        #region Private Methods

        /// <summary>
        /// Accepts only text with exactly three colon-separated numeric parts. For example,
        /// "5:1:1234" gives database 5, file 1, page 1234. Anything else, including empty text or a
        /// fourth part, gives null.
        /// </summary>
        private WaitingResource GetWaitingResource(string resource)
        {
            if (String.IsNullOrEmpty(resource))
                return null;
            string[] parts = resource.Split(':');
            if (null == parts)
                return null;
            if (3 != parts.Count())
                return null;

            try
            {
                // A non-numeric or out-of-range part makes Convert throw, and the empty catch
                // turns that into null.
                return new WaitingResource(Convert.ToUInt32(parts[0]), Convert.ToUInt32(parts[1]), Convert.ToUInt64(parts[2]));
            }
            catch { }
            return null;
        }

        #endregion
    }
}
