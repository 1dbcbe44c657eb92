/*
 * Runs the storage-capacity batch and appends the first column of each row, as a double, to the
 * StorageCapacity list of one snapshot for the current database. CommandComplete checks for
 * cancellation before reading.
 */
using System;
using System.Data.SqlClient;
using Melretro.BelreTor.AnalysisEngine.Batches;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;

using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;

namespace Melretro.BelreTor.AnalysisEngine.DBObject.Analyzers
{

    internal class AzureDatabaseStorageCapacityAnalyzer : BaseDBOAnalyzer
    {

        #region constructors

        /// <summary>
        /// The batch text is looked up by name and server version, and the base class executes it
        /// in Run.
        /// </summary>
        public AzureDatabaseStorageCapacityAnalyzer(ServerVersion ver, SqlConnection conn, SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("AzureDatabaseStorageCapacity", ver), conn, ssnh)
        {

        }


        #endregion

        #region BaseDBOAnalyzer implementation

        private void InterpretAzureDatabaseStorageCapacityAnalyzer(SqlDataReader datareader)
        {
            using (LOG.DebugCall("InterpretAzureDatabaseStorageCapacity"))
            {
                try
                {
                    AzureDatabaseStorageCapacitySnapshot snapshot =
                        new AzureDatabaseStorageCapacitySnapshot(_ssnh.Info);

                    while (datareader.Read())
                    {
                        // Values are added in reader order. A NULL or non-decimal value throws,
                        // and the catch records the exception without adding the snapshot.
                        snapshot.StorageCapacity.Add((double)datareader.GetDecimal(0));
                        // Set only inside the loop, so an empty result adds a snapshot with an
                        // empty list and no name assigned here.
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
            InterpretAzureDatabaseStorageCapacityAnalyzer(r);
        }

        #endregion
    }
}
