/*
 * Reads rows of property name, current value and default value from the batch into a new
 * AzureQueryStoreDefaultsChangedSnapshot and adds it to Snapshots. SqlCollector calls
 * CommandComplete with the open reader, and CommandComplete hands the reader straight to the
 * interpreting method.
 */
using System;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.BelreTor.AnalysisEngine.Batches;
using System.Data.SqlClient;
namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors.CloudCollectors
{
    internal class AzureQueryStoreDefaultsChangedCollector : SqlCollector
    {
        private ServerConfigurationSnapshot snapshot;

        public AzureQueryStoreDefaultsChangedCollector(ServerVersion ver, int interval, int max) : base(BatchFinder.GetBatch("AzureQueryStoreDefaultsChanged", ver), interval, max) { }

        public override String GetNonObfuscatedClassName()
        {
            return "AzureQueryStoreDefaultsChangedCollector";
        }

        protected override void CommandComplete(SqlDataReader dr, long elapsed)
        {
            InterpretAzureQueryStoreDefaultsChangedAnalyzer(dr);
        }

        private void InterpretAzureQueryStoreDefaultsChangedAnalyzer(SqlDataReader datareader)
        {
            try
            {
                var snapshot = new AzureQueryStoreDefaultsChangedSnapshot(ConnectionInfo);
                while (datareader.Read())
                {
                    // The values go in by position, so their order of text, integer and integer
                    // must match the columns of the snapshot's table.
                    snapshot.AzureQueryStoreConfig.Rows.Add(new object[]
                    {
                        DataHelper.ToString(datareader,"ConfigProperty"),
                        DataHelper.ToInt32(datareader,"ConfigValue"),
                        DataHelper.ToInt32(datareader, "DefaultConfigValue")
                    });
                }
                // This runs only after every row has been read, so an error partway through adds
                // no snapshot at all.
                this.Snapshots.Add(snapshot);
            }
            catch (Exception e)
            {
                // The exception is recorded rather than rethrown, so collection goes on.
                AddException(e);
            }
        }
    }
}
