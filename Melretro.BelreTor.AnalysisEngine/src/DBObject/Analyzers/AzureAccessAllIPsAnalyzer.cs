/*
 * Builds one snapshot per call listing IP ranges from the "AzureAccessAllIPs" batch chosen for the
 * server version. CommandComplete runs the cancellation check first and then hands the reader
 * over. Each row becomes a (Name, StartIP, EndIP, database name) row in the snapshot table.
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
    internal class AzureAccessAllIPsAnalyzer : BaseDBOAnalyzer
    {
        /// <summary>
        /// The batch is looked up by both name and server version, so different server versions can
        /// run different SQL.
        /// </summary>
        public AzureAccessAllIPsAnalyzer(ServerVersion ver, SqlConnection conn, SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("AzureAccessAllIPs", ver), conn, ssnh)
        {
        }

        private void InterpretAzureAccessAllIPsAnalyzer(SqlDataReader datareader)
        {
            using (LOG.DebugCall("InterpretAzureAccessAllIPsAnalyzer"))
            {
                try
                {
                    // Setup snapshot
                    AzureAccessAllIPsSnapshot snapshot = new AzureAccessAllIPsSnapshot(_ssnh.Info);

                    // An empty result still saves a snapshot, just with no rows.
                    while (datareader.Read())
                    {
                        snapshot.AzureAccessServerIPs.Rows.Add(
                            DataHelper.ToString(datareader, "Name"),
                            DataHelper.ToString(datareader, "StartIP"),
                            DataHelper.ToString(datareader, "EndIP"),
                            _ssnh.Info.DatabaseName
                            );
                    }
                    
                    // Save snapshot
                    snapshots.Add(snapshot);
                }
                catch(Exception ex)
                {
                    // Any failure while reading, such as a missing column, means snapshots.Add is
                    // never reached, so no partial snapshot is kept and the error is recorded
                    // instead.
                    AddException(ex);
                }
            }
        }


        protected override void CommandComplete(SqlDataReader r)
        {
            CheckCancelled();
            InterpretAzureAccessAllIPsAnalyzer(r);
        }
    }

}
