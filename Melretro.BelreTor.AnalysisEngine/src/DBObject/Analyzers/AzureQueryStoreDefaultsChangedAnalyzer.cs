/*
 * Records Query Store configuration values next to their defaults for the current database. Each
 * row of the "AzureQueryStoreDefaultsChanged" batch result becomes a (property, current value,
 * default value, database name) row in one snapshot. CommandComplete checks for cancellation first
 * and then interprets the reader.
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
    internal class AzureQueryStoreDefaultsChangedAnalyzer : BaseDBOAnalyzer
    {
        public AzureQueryStoreDefaultsChangedAnalyzer(ServerVersion ver, SqlConnection conn, SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("AzureQueryStoreDefaultsChanged", ver), conn, ssnh)
        {
        }

        private void InterpretAzureQueryStoreDefaultsChangedAnalyzer(SqlDataReader datareader)
        {
            using (LOG.DebugCall("InterpretAzureQueryStoreDefaultsChangedAnalyzer"))
            {
                try
                {
                    // Setup snapshot
                    AzureQueryStoreDefaultsChangedSnapshot snapshot = new AzureQueryStoreDefaultsChangedSnapshot(_ssnh.Info);

                    while (datareader.Read())
                    {
                        // The property name is stored as text and both values as Int32 through
                        // DataHelper. The values are added by position, so their order must match
                        // the table's columns.
                        snapshot.AzureQueryStoreConfig.Rows.Add(
                            DataHelper.ToString(datareader, "ConfigProperty"),
                            DataHelper.ToInt32(datareader, "ConfigValue"),
                            DataHelper.ToInt32(datareader, "DefaultConfigValue"),
                            _ssnh.Info.DatabaseName
                            );
                    }
                    
                    // Save snapshot
                    snapshots.Add(snapshot);
                }
                catch(Exception ex)
                {
                    // An exception at any row means no snapshot is saved for this call.
                    AddException(ex);
                }
            }
        }


        protected override void CommandComplete(SqlDataReader r)
        {
            CheckCancelled();
            InterpretAzureQueryStoreDefaultsChangedAnalyzer(r);
        }
    }

}
