/*
 * Lists the partner servers reported by the geo-replicated-secondary batch for the current
 * database, one string per row taken from the first column, and adds them to a single snapshot.
 * CommandComplete checks for cancellation before reading.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using Melretro.BelreTor.AnalysisEngine.Batches;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;

namespace Melretro.BelreTor.AnalysisEngine.DBObject.Analyzers
{

    internal class AzureGeoReplicatedSecondaryAnalyzer : BaseDBOAnalyzer
    {
        #region constructors

        public AzureGeoReplicatedSecondaryAnalyzer(ServerVersion ver, SqlConnection conn, SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("AzureGeoReplicatedSecondary", ver), conn, ssnh)
        {

        }


        #endregion

        #region BaseDBOAnalyzer implementation

        private void InterpretAzureGeoReplicatedSecondaryAnalyzer(SqlDataReader datareader)
        {
            using (LOG.DebugCall("InterpretAzureGeoReplicatedSecondaryAnalyzer"))
            {
                try
                {
                    AzureGeoReplicatedSecondarySnapshot snapshot =
                        new AzureGeoReplicatedSecondarySnapshot(_ssnh.Info);

                    while (datareader.Read())
                    {
                        // GetString throws on NULL or on a non-string column. The catch records
                        // that and the snapshot is not added, while an empty result still adds a
                        // snapshot with an empty PartnerServer list.
                        snapshot.PartnerServer.Add(datareader.GetString(0));
                        // Set only inside the loop, so this happens only when a row exists.
                        snapshot.DatabaseName = _ssnh.Info.DatabaseName;
                    }
                    snapshots.Add(snapshot);


                }
                catch (Exception e)
                {
                    AddException(e);
                }
            }
        }

        protected override void CommandComplete(SqlDataReader r)
        {

            CheckCancelled();
            InterpretAzureGeoReplicatedSecondaryAnalyzer(r);
        }

        #endregion
    }
}
