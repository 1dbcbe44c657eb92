/*
 * Collects per-row session percentages for the current database into one snapshot. The first
 * column of each row becomes one double in SessionPercent, in reader order, after CommandComplete
 * has checked for cancellation.
 */
using System;
using System.Data.SqlClient;
using Melretro.BelreTor.AnalysisEngine.Batches;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;

namespace Melretro.BelreTor.AnalysisEngine.DBObject.Analyzers
{

    internal class AzureDatabaseUserSessionsAnalyzer : BaseDBOAnalyzer
    {

        #region constructors

        public AzureDatabaseUserSessionsAnalyzer(ServerVersion ver, SqlConnection conn, SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("AzureDatabaseUserSessions", ver), conn, ssnh)
        {

        }

        #endregion

        #region BaseDBOAnalyzer implementation

        private void InterpretAzureDatabaseUserSessions(SqlDataReader datareader)
        {
            using (LOG.DebugCall("InterpretAzureDatabaseUserSessionsAnalyzer"))
            {
                try
                {
                    AzureDatabaseUserSessionsSnapshot snapshot =
                        new AzureDatabaseUserSessionsSnapshot(_ssnh.Info);

                    while (datareader.Read())
                    {
                        // GetDecimal requires a decimal column and throws on NULL. Either failure
                        // goes to the catch, which records the exception, and the snapshot is not
                        // added.
                        snapshot.SessionPercent.Add((double)datareader.GetDecimal(0));
                        // Only reached when a row exists, so an empty result adds a snapshot with
                        // no values and without this name being set here.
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
            InterpretAzureDatabaseUserSessions(r);
        }

        #endregion
    }
}
