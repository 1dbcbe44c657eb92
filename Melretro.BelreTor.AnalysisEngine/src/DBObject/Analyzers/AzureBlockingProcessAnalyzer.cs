/*
 * Runs the blocking-process batch and reduces its rows to one entry per spid, keeping the largest
 * waittime seen for that spid. CommandComplete checks for cancellation and then hands the reader
 * to the interpreter. The interpreter loads every row into a DataTable held by a snapshot and
 * fills the _blockers map that both properties read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Melretro.BelreTor.AnalysisEngine.Batches;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Metrics;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;

namespace Melretro.BelreTor.AnalysisEngine.DBObject.Analyzers
{

    internal class AzureBlockingProcessAnalyzer : BaseDBOAnalyzer
    {
        #region private members

        /// <summary>
        /// Keyed by spid. Nothing in this class clears it, so rows from a later CommandComplete
        /// call on the same instance merge into the earlier entries.
        /// </summary>
        private Dictionary<Int32, BlockingProcess> _blockers = new Dictionary<Int32, BlockingProcess>();

        #endregion
        #region properties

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
        #endregion

        #region constructors

        public AzureBlockingProcessAnalyzer(ServerVersion ver, SqlConnection conn, SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("BlockingProcesses", ver), conn, ssnh)
        {

        }


        #endregion

        #region BaseDBOAnalyzer implementation

        private void InterpretAzureBlockingProcessesAnalyzer(SqlDataReader datareader)
        {
            using (LOG.DebugCall("InterpretAzureBlockingProcessesAnalyzer"))
            {
                try
                {
                    // The snapshot keeps the whole result; it is added even when the reader is empty.
                    BlockingProcessSnapshot snapshot =
                        new BlockingProcessSnapshot(_ssnh.Info.InstanceName) { BlockingProcess = new DataTable() };
                    // Load consumes the whole reader, so the loop below walks the table's rows
                    // rather than the reader.
                    snapshot.BlockingProcess.Load(datareader);

                    foreach (DataRow row in snapshot.BlockingProcess.Rows)
                    {
                        var spid = row.ToInt32("spid");
                        BlockingProcess blocker;
                        // A repeated spid replaces the stored entry only if its wait is strictly
                        // larger. Waits of 100, 300 and 200 for spid 52 leave one entry with 300,
                        // and an equal wait keeps the first entry.
                        if (_blockers.TryGetValue(spid, out blocker))
                        {
                            var wait = row.ToLong("waittime");
                            if (wait > blocker.BlockedWait)
                            {
                                _blockers.Remove(spid);
                            }
                            else continue;
                        }

                        blocker = new BlockingProcess() { BlockedWait = row.ToLong("waittime") };
                        _blockers.Add(spid, blocker);
                    }
                    snapshots.Add(snapshot);
                }
                catch (Exception e)
                {
                    // Failures are recorded instead of thrown, so Run carries on. The snapshot is
                    // then not added, but entries already put into _blockers stay.
                    AddException(e);
                }
            }
        }

        protected override void CommandComplete(SqlDataReader r)
        {

            CheckCancelled();
            InterpretAzureBlockingProcessesAnalyzer(r);
        }

      

        #endregion
    }
}
