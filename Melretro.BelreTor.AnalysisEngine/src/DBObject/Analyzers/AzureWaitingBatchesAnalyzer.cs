/*
 * Gathers waiting sessions from the "WaitingBatches" batch into a snapshot and into two
 * per-instance lookups keyed by wait type. Rows whose program_name marks the tool's own
 * connections are skipped. Each remaining row is copied to the snapshot table and grouped with its
 * batch text in _waiting. When resource_description parses as three numbers, the row is also
 * grouped as a WaitingResource in _waitingDatabases.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using BBS.TracerX;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors.WaitingObjects;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.BelreTor.AnalysisEngine.Batches;
using Melretro.BelreTor.Common.Helpers;

namespace Melretro.BelreTor.AnalysisEngine.DBObject.Analyzers
{
    internal class AzureWaitingBatchesAnalyzer : BaseDBOAnalyzer
    {
        /// <summary>
        /// Maps each wait type to the batch texts and program names seen with it. It is filled only
        /// for rows with non-empty text and wait type, and it is not cleared here, so it grows
        /// across calls on the same instance.
        /// </summary>
        private Dictionary<string, WaitingBatches> _waiting = new Dictionary<string, WaitingBatches>();
        /// <summary>
        /// Maps each wait type to the parsed resources seen with it; like _waiting, it keeps
        /// entries from earlier calls.
        /// </summary>
        private Dictionary<string, WaitingDatabases> _waitingDatabases = new Dictionary<string, WaitingDatabases>();
        public AzureWaitingBatchesAnalyzer(ServerVersion ver, SqlConnection conn, SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("WaitingBatches", ver), conn, ssnh)
        {
        }

        private void InterpretAzureWaitingBatchesAnalyzer(SqlDataReader datareader)
        {
            using (LOG.DebugCall("InterpretAzureWaitingBatchesAnalyzer"))
            {
                try
                {
                    // Setup snapshot
                    WaitingBatchesSnapshot snapshot = new WaitingBatchesSnapshot(_ssnh.Info);
                    string wait_type;
                    string waitingBatch;
                    string program_name;
                    string resource_description;
                    WaitingBatches wb;
                    WaitingDatabases wd;

                    // Index of the next snapshot row. It advances only for rows that are actually
                    // added, so Rows[count] always refers to the row just added.
                    int count = 0;
                    while (datareader.Read())
                    {
                        program_name = DataHelper.ToString(datareader, "program_name");
                        // Matching is case-insensitive and checks only the start of the name, so a
                        // null or empty program_name is never skipped.
                        if (!string.IsNullOrEmpty(program_name) && (program_name.StartsWith("MELRETRO SQL Doctor", StringComparison.InvariantCultureIgnoreCase) || program_name.StartsWith("SQL diagnostic manager", StringComparison.InvariantCultureIgnoreCase)))
                            continue;//it's SQL diagnostic manager ourselfs

                        wait_type = DataHelper.ToString(datareader, "wait_type" );
                        waitingBatch = DataHelper.ToString(datareader, "text" );
                        resource_description = DataHelper.ToString(datareader, "resource_description");
                        DataRow row = snapshot.WaitingBatches.NewRow();
                        snapshot.WaitingBatches.Rows.Add(row);
                        snapshot.WaitingBatches.Rows[count]["program_name"] = program_name;
                        snapshot.WaitingBatches.Rows[count]["wait_type"] = wait_type;
                        snapshot.WaitingBatches.Rows[count]["text"] = waitingBatch;
                        snapshot.WaitingBatches.Rows[count]["resource_description"] = resource_description;

                       count++;

                       
                       if(!string.IsNullOrEmpty(waitingBatch) && !string.IsNullOrEmpty(wait_type))
                        {

                            if(!_waiting.TryGetValue(wait_type, out wb))
                            {
                                _waiting.Add(wait_type, wb=new WaitingBatches());
                            }
                            wb.Add(waitingBatch,program_name);
                        }

                        WaitingResource wr = GetWaitingResource(resource_description);
                        if(wr!=null)
                        {
                            // The key is the wait type, so resources from every row that shares a
                            // wait type end up in one WaitingDatabases.
                            if(!_waitingDatabases.TryGetValue(wait_type, out wd))
                            {
                                _waitingDatabases.Add(wait_type, wd=new WaitingDatabases());
                            }
                            wd.Add(wr);
                        }

                    }

                    // Save snapshot
                    snapshots.Add(snapshot);
                }
                catch (Exception ex)
                {
                    AddException(ex);
                }
            }
        }

        /// <summary>
        /// Parses a colon-separated description with exactly three numeric parts. For example,
        /// "5:1:1234" gives WaitingResource(5, 1, 1234), while "5:1" or "5:1:x" gives null.
        /// </summary>
        private WaitingResource GetWaitingResource(string resource)
        {
            if(string.IsNullOrEmpty(resource))
                return null;
            string[] parts=resource.Split(':');
            if(parts==null)
                return null;
            if(3!=parts.Count())
                return null;
            // Non-numeric, negative or out-of-range parts make Convert throw. The exception is
            // swallowed, so such rows simply get no WaitingResource.
            try
            {
                return new WaitingResource(Convert.ToUInt32(parts[0]), Convert.ToUInt32(parts[1]), Convert.ToUInt64(parts[2]));
            }
            catch{}
            return null;
        }

        protected override void CommandComplete(SqlDataReader r)
        {
            CheckCancelled();
            InterpretAzureWaitingBatchesAnalyzer(r);
        }
    }

}
