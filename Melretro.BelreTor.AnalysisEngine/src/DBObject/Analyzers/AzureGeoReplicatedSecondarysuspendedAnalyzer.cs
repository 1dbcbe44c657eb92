/*
 * Gathers partner server names from the AzureGeoReplicatedSecondarysuspended batch into one
 * snapshot for the current database. Each row supplies one name from its first column, in reader
 * order. CommandComplete checks for cancellation first, and the base class Run supplies the
 * reader.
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

    internal class AzureGeoReplicatedSecondarysuspendedAnalyzer : BaseDBOAnalyzer
    {

        #region constructors

        /// <summary>
        /// BatchFinder picks the batch text by this name and the server version, and the base
        /// constructor stores that text for Run.
        /// </summary>
        public AzureGeoReplicatedSecondarysuspendedAnalyzer(ServerVersion ver, SqlConnection conn, SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("AzureGeoReplicatedSecondarysuspended", ver), conn, ssnh)
        {

        }


        #endregion

        #region BaseDBOAnalyzer implementation

        private void InterpretAzureGeoReplicatedSecondarysuspendedAnalyzer(SqlDataReader datareader)
        {
            using (LOG.DebugCall("InterpretAzureGeoReplicatedSecondarysuspendedAnalyzer"))
            {
                try
                {
                    AzureGeoReplicatedSecondarysuspendedSnapshot snapshot =
                        new AzureGeoReplicatedSecondarysuspendedSnapshot(_ssnh.Info);

                    while (datareader.Read())
                    {
                        // A NULL in the first column makes GetString throw. The catch then records
                        // the exception and skips adding the snapshot.
                        snapshot.PartnerServer.Add(datareader.GetString(0));
                        snapshot.DatabaseName = _ssnh.Info.DatabaseName;
                    }
                    snapshots.Add(snapshot);


                }
                catch (Exception e)
                {
                    // Exceptions are kept on the analyzer instead of being rethrown, so Run treats
                    // the command as completed.
                    AddException(e);
                }
            }
        }

        protected override void CommandComplete(SqlDataReader r)
        {

            CheckCancelled();
            InterpretAzureGeoReplicatedSecondarysuspendedAnalyzer(r);
        }

      

        #endregion
    }
}
