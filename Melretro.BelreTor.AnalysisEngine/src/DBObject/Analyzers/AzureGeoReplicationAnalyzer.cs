/*
 * Records how many rows the "AzureGeoReplication" batch returns for the current database, and
 * stores the count and the database name in one snapshot. The contents of the rows are never read;
 * only their number is used. CommandComplete passes the reader on after the cancellation check.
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
    internal class AzureGeoReplicationAnalyzer : BaseDBOAnalyzer
    {
        public AzureGeoReplicationAnalyzer(ServerVersion ver, SqlConnection conn, SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("AzureGeoReplication", ver), conn, ssnh)
        {
        }

        private void InterpretAzureGeoReplication(SqlDataReader datareader)
        {
            using (LOG.DebugCall("InterpretAzureGeoReplicationAnalyzer"))
            {
                try
                {
                    // Setup snapshot
                    AzureGeoReplicationSnapshot snapshot = new AzureGeoReplicationSnapshot(_ssnh.Info);
                    // Stays 0 when the result is empty, and a snapshot with a count of 0 is still
                    // saved.
                    int count = 0;
                    while (datareader.Read())
                    {
                        count++;
                    }
                    snapshot.DatabaseName = _ssnh.Info.DatabaseName;
                    snapshot.GeoreplicationRowCount = count;
                    // Save snapshot
                    snapshots.Add(snapshot);
                }
                catch (Exception ex)
                {
                    // A failure partway through the read drops the snapshot entirely rather than
                    // saving a partial count.
                    AddException(ex);
                }
            }
        }


        protected override void CommandComplete(SqlDataReader r)
        {
            CheckCancelled();
            InterpretAzureGeoReplication(r);
        }
    }

}
