/*
 * Reads the result of the "AzurePublicNetworkAccess" batch for the server version. Each row is
 * stored as a (Name, StartIP, EndIP, database name) entry in the snapshot's AzureAccessServerIPs
 * table. CommandComplete runs the cancellation check and then hands the reader to the interpreter,
 * which saves one snapshot per successful call.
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
    internal class AzurePublicNetworkAccessAnalyzer : BaseDBOAnalyzer
    {
        public AzurePublicNetworkAccessAnalyzer(ServerVersion ver, SqlConnection conn, SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("AzurePublicNetworkAccess", ver), conn, ssnh)
        {
        }

        private void InterpretAzurePublicNetworkAccess(SqlDataReader datareader)
        {
            using (LOG.DebugCall("InterpretAzurePublicNetworkAccess"))
            {
                try
                {
                    // Setup snapshot
                    AzurePublicNetworkAccessSnapshot snapshot = new AzurePublicNetworkAccessSnapshot(_ssnh.Info);

                    // Rows are copied in reader order and none is filtered out, so zero rows still
                    // produce a saved, empty snapshot.
                    while (datareader.Read())
                    {
                        // The four values are added by position, so their order must match the
                        // order of the table's columns.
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
                    // On any exception the snapshot is not added, and the error goes to
                    // AddException.
                    AddException(ex);
                }
            }
        }


        protected override void CommandComplete(SqlDataReader r)
        {
            CheckCancelled();
            InterpretAzurePublicNetworkAccess(r);
        }
    }

}
