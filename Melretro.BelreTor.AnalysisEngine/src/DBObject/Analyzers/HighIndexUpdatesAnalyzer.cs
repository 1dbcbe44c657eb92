/*
 * Records the indexes reported by the "HighIndexUpdates" batch in a HighIndexUpdatesSnapshot with
 * user reads, user writes, writes per read and days since the table was created. Besides the
 * batch, connection and schema helper, the constructor takes an IServerOverview and stores it in
 * _so. CommandComplete checks for cancellation, then InterpretHighIndexUpdates copies every row
 * and adds the snapshot to the inherited snapshots list. Reading errors are recorded with
 * AddException.
 */
using System;
using System.Data.SqlClient;

using BBS.TracerX;
using Melretro.BelreTor.AnalysisEngine;
using Melretro.BelreTor.AnalysisEngine.Batches;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
  
namespace Melretro.BelreTor.AnalysisEngine.DBObject.Analyzers
{
    internal class HighIndexUpdatesAnalyzer : BaseDBOAnalyzer
    {
        /// <summary>
        /// The col* constants give zero-based positions, but the reads below look up columns by
        /// name.
        /// </summary>
        private const int colDatabaseName = 0;
        private const int colObjectID = 1;
        private const int colTableName = 2;
        private const int colIndexName = 3;
        private const int colUserReads = 4;
        private const int colUserWrites = 5;
        private const int colWritesPerRead = 6;
        private const int colDaysSinceTableCreate = 7;

        /// <summary>
        /// Set once by the public constructor from its so argument.
        /// </summary>
        private IServerOverview _so;

        private HighIndexUpdatesAnalyzer()
            : base()
        {
        }
        /// <summary>
        /// The batch comes from BatchFinder by the name "HighIndexUpdates" and the server version.
        /// </summary>
        public HighIndexUpdatesAnalyzer(ServerVersion ver, SqlConnection conn, Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers.SQLSchemaNameHelper ssnh, IServerOverview so)
            : base(BatchFinder.GetBatch("HighIndexUpdates", ver), conn, ssnh)
        {
            _so = so;
        }

        private void InterpretHighIndexUpdates(SqlDataReader datareader)
        {

            using (Logger.CallEnder fname = LOG.DebugCall("InterpretHighIndexUpdates"))
            {
                try
                {
                    // The local variable shares its type's name. Member access below binds to this
                    // instance, because name lookup finds the local first.
                    HighIndexUpdatesSnapshot HighIndexUpdatesSnapshot = new HighIndexUpdatesSnapshot(_ssnh.Info);
                    HighIndexUpdatesSnapshot.HighIndexUpdates.Columns.Add("DatabaseName", typeof(string));
                    HighIndexUpdatesSnapshot.HighIndexUpdates.Columns.Add("Schema", typeof(string));
                    HighIndexUpdatesSnapshot.HighIndexUpdates.Columns.Add("TableName", typeof(string));
                    HighIndexUpdatesSnapshot.HighIndexUpdates.Columns.Add("IndexName", typeof(string));
                    HighIndexUpdatesSnapshot.HighIndexUpdates.Columns.Add("UserReads", typeof(long));
                    HighIndexUpdatesSnapshot.HighIndexUpdates.Columns.Add("UserWrites", typeof(long));
                    // WritesPerRead is the only decimal column and is read with
                    // DataHelper.ToDecimal. The read and write counts and DaysSinceTableCreated
                    // are long.
                    HighIndexUpdatesSnapshot.HighIndexUpdates.Columns.Add("WritesPerRead", typeof(decimal));
                    HighIndexUpdatesSnapshot.HighIndexUpdates.Columns.Add("DaysSinceTableCreated", typeof(long));

                    // Each reader row becomes one table row. An empty result set still yields a
                    // snapshot with the eight columns and no rows.
                    while (datareader.Read())
                    {
                        // Values are placed by position, so this argument order must match the
                        // Columns.Add order above. The schema goes through GetSchemaName.
                        HighIndexUpdatesSnapshot.HighIndexUpdates.Rows.Add(
                            DataHelper.ToString(datareader, "DatabaseName"),
                            GetSchemaName(datareader, "Schema"),
                            DataHelper.ToString(datareader, "TableName"),
                            DataHelper.ToString(datareader, "IndexName"),
                            DataHelper.ToLong(datareader, "UserReads"),
                            DataHelper.ToLong(datareader, "UserWrites"),
                            DataHelper.ToDecimal(datareader, "WritesPerRead"),
                            DataHelper.ToLong(datareader, "DaysSinceTableCreated"));

                    }
                    // Reached only after the whole result set has been read, so an exception
                    // leaves no partial snapshot.
                    snapshots.Add(HighIndexUpdatesSnapshot);
                }
                catch (Exception ex)
                {
                    // Add this exception to the internal list and continue.
                    AddException(ex);
                }
            }
        }


        protected override void CommandComplete(SqlDataReader r)
        {
            // Cancellation is checked before any row is interpreted.
            CheckCancelled();
            InterpretHighIndexUpdates(r);
        }




    }
}
