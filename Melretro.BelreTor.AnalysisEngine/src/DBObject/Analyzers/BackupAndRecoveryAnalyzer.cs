/*
 * Passes the batch chosen for the server version to the base analyzer, and turns the reader that
 * reaches CommandComplete into one snapshot with six typed columns. Interpretation either adds one
 * whole snapshot to the list, or adds nothing and records the exception so the analysis goes on.
 */
using System;
using System.Data.SqlClient;
using BBS.TracerX;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.BelreTor.AnalysisEngine.Batches;

namespace Melretro.BelreTor.AnalysisEngine.DBObject.Analyzers
{
    /// <summary>
    /// Reads the "BackupAndRecovery" batch into a BackupAndRecoverySnapshot: the recovery model,
    /// page verification and last backups of the connected database.
    /// </summary>
    internal class BackupAndRecoveryAnalyzer : BaseDBOAnalyzer
    {
        public BackupAndRecoveryAnalyzer(ServerVersion ver, SqlConnection conn, SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("BackupAndRecovery", ver), conn, ssnh)
        {
        }

        /// <summary>
        /// A backup never taken stays NULL in its column.
        /// </summary>
        private void InterpretBackupAndRecovery(SqlDataReader datareader)
        {
            using (LOG.DebugCall("InterpretBackupAndRecovery"))
            {
                try
                {
                    BackupAndRecoverySnapshot snapshot = new BackupAndRecoverySnapshot(_ssnh.Info);
                    // Columns are added in the same order as the values given to Rows.Add below,
                    // which fills them by position; reordering one without the other misplaces
                    // values.
                    snapshot.BackupAndRecovery.Columns.Add("DatabaseName", typeof(string));
                    snapshot.BackupAndRecovery.Columns.Add("RecoveryModel", typeof(string));
                    snapshot.BackupAndRecovery.Columns.Add("PageVerifyOption", typeof(string));
                    snapshot.BackupAndRecovery.Columns.Add("LastFullBackup", typeof(DateTime));
                    snapshot.BackupAndRecovery.Columns.Add("LastDifferentialBackup", typeof(DateTime));
                    snapshot.BackupAndRecovery.Columns.Add("LastLogBackup", typeof(DateTime));

                    // With no rows the snapshot is still added, holding an empty table.
                    while (datareader.Read())
                    {
                        snapshot.BackupAndRecovery.Rows.Add(
                            DataHelper.ToString(datareader, "DatabaseName"),
                            DataHelper.ToString(datareader, "RecoveryModel"),
                            DataHelper.ToString(datareader, "PageVerifyOption"),
                            datareader["LastFullBackup"],
                            datareader["LastDifferentialBackup"],
                            datareader["LastLogBackup"]);
                    }
                    // The snapshot is added only after every row is read, so a failure part way
                    // keeps none of its rows.
                    snapshots.Add(snapshot);
                }
                catch (Exception ex)
                {
                    // Add this exception to the internal list and continue.
                    AddException(ex);
                }
            }
        }

        protected override void CommandComplete(SqlDataReader r)
        {
            // Cancellation is checked before any row is read.
            CheckCancelled();
            InterpretBackupAndRecovery(r);
        }
    }
}
