/*
 * Runs the DTU-capacity batch and turns each result row into one sample in a single snapshot for
 * the current database. CommandComplete checks for cancellation first and then reads the rows in
 * order.
 */
using System;
using System.Data.SqlClient;
using Melretro.BelreTor.AnalysisEngine.Batches;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;

namespace Melretro.BelreTor.AnalysisEngine.DBObject.Analyzers
{

    internal class AzureDatabaseDTUCapacityAnalyzer : BaseDBOAnalyzer
    {
        #region constructors

        public AzureDatabaseDTUCapacityAnalyzer(ServerVersion ver, SqlConnection conn, SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("AzureDatabaseDTUCapacity", ver), conn, ssnh)
        {

        }


        #endregion

        #region BaseDBOAnalyzer implementation

        private void InterpretAzureDatabaseDTUCapacityAnalyzer(SqlDataReader datareader)
        {
            using (LOG.DebugCall("InterpretAzureDatabaseDTUCapacityAnalyzer"))
            {
                try
                {
                    AzureDatabaseDTUCapacitySnapshot snapshot =
                        new AzureDatabaseDTUCapacitySnapshot(_ssnh.Info);

                    while (datareader.Read())
                    {
                        // The first column is read as decimal and widened to double. A NULL or a
                        // non-decimal column makes GetDecimal throw, which lands in the catch
                        // below and leaves the snapshot unadded.
                        snapshot.DTUUsage.Add((double)datareader.GetDecimal(0));
                        // The same name is written on every row, so it is set here only when at
                        // least one row arrives; an empty result still adds a snapshot with no
                        // samples.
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
            InterpretAzureDatabaseDTUCapacityAnalyzer(r);
        }


        #endregion
    }
}
