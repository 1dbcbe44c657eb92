/*
 * Collects worker-thread percentages for the current database. The batch is chosen by name and
 * server version, and each result row contributes its first column, converted from decimal to
 * double, to WorkerPercent on one snapshot.
 */
using System;
using System.Data.SqlClient;
using Melretro.BelreTor.AnalysisEngine.Batches;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;

namespace Melretro.BelreTor.AnalysisEngine.DBObject.Analyzers
{

    internal class AzureDatabaseWorkerThreadsAnalyzer : BaseDBOAnalyzer
    {
        #region constructors

        public AzureDatabaseWorkerThreadsAnalyzer(ServerVersion ver, SqlConnection conn, SQLSchemaNameHelper ssnh) : base(BatchFinder.GetBatch("AzureDatabaseWorkerThreads", ver), conn, ssnh)
        {

        }

        #endregion

        #region BaseDBOAnalyzer implementation

        private void InterpretAzureDatabaseWorkerThreadsAnalyzer(SqlDataReader datareader)
        {
            using (LOG.DebugCall("InterpretAzureDatabaseWorkerThreadsAnalyzer"))
            {
                try
                {
                    AzureDatabaseWorkerThreadsSnapshot snapshot =
                        new AzureDatabaseWorkerThreadsSnapshot(_ssnh.Info);

                    while (datareader.Read())
                    {
                        snapshot.WorkerPercent.Add((double)datareader.GetDecimal(0));
                        snapshot.DatabaseName = _ssnh.Info.DatabaseName;
                    }
                    snapshots.Add(snapshot);
                }
                catch (Exception e)
                {
                    // Errors during reading are recorded instead of thrown. The partly filled
                    // snapshot is dropped because the add above is skipped.
                    AddException(e);
                }
            }
        }

        protected override void CommandComplete(SqlDataReader r)
        {

            // Throws OperationCanceledException when a cancel was received, so no rows are read
            // and the exception reaches Run's outer catch.
            CheckCancelled();
            InterpretAzureDatabaseWorkerThreadsAnalyzer(r);
        }

     

        #endregion
    }
}
