/*
 * Copies the rows of the out-of-date statistics batch into a snapshot, one row per statistic. Each
 * row holds the statistic's row count, modification count, last update time and hours since
 * update. CommandComplete checks for cancellation and passes the reader to
 * InterpretOutOfDateStats. That method reads one result set and adds the snapshot even when it is
 * empty; exceptions go to AddException.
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
    //
    // Analyzes out of date statistics and has the ability to create a snapshot
    //
    internal class OutOfDateStatsAnalyzer : BaseDBOAnalyzer
    {
        #region construction and initializtion

        //
        // private
        // no parameterless constructor
        //
        private OutOfDateStatsAnalyzer()
        {}


        //
        // externally visable contructor
        //
        public OutOfDateStatsAnalyzer(
            ServerVersion ver, SqlConnection conn, SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("OutOfDateStats", ver), conn, ssnh)
        {
        }

        #endregion

        #region private methods

        //
        // Called when s SqlDataReader is ready to be interpreted
        //
        private void InterpretOutOfDateStats(SqlDataReader datareader)
        {
            using (LOG.DebugCall("InterpretOutOfDateStats"))
            {
                try
                {
                    // Columns are defined here and filled by position, so their order must match
                    // the values in Rows.Add.
                    OutOfDateStatsSnapshot snapshot = new OutOfDateStatsSnapshot(_ssnh.Info);
                    snapshot.OutOfDateStatsInfo.Columns.Add("DatabaseName", typeof(string));
                    snapshot.OutOfDateStatsInfo.Columns.Add("Schema", typeof(string));
                    snapshot.OutOfDateStatsInfo.Columns.Add("Table", typeof(string));
                    snapshot.OutOfDateStatsInfo.Columns.Add("Name", typeof(string));
                    // The three counts are ulong columns but are read with ToLong, so the
                    // DataTable converts each value; a negative count would throw and be caught
                    // below.
                    snapshot.OutOfDateStatsInfo.Columns.Add("RowCount", typeof(ulong));
                    snapshot.OutOfDateStatsInfo.Columns.Add("ModCount", typeof(ulong));
                    snapshot.OutOfDateStatsInfo.Columns.Add("StatsDate", typeof(DateTime));
                    snapshot.OutOfDateStatsInfo.Columns.Add("HoursSinceUpdated", typeof(ulong));

                    while (datareader.Read())
                    {
                        // The reader's Database column fills the DatabaseName column, and Schema
                        // passes through GetSchemaName.
                        snapshot.OutOfDateStatsInfo.Rows.Add(new object[]
										{
                                        datareader.ToString("Database"),
                                        GetSchemaName(datareader, "Schema"),
                                        datareader.ToString("Table"),
                                        datareader.ToString("Name"),
                                        datareader.ToLong("RowCount"),
                                        datareader.ToLong("ModCount"),
                                        datareader.ToDateTime("StatsDate"),
                                        datareader.ToLong("HoursSinceUpdated")
										});
                    }
                    // Reached with zero rows as well, so an empty snapshot is still added.
                    snapshots.Add(snapshot);
                }
                catch (Exception ex)
                {
                    // Any failure, including a value conversion, leaves the snapshot out and
                    // records the exception.
                    AddException(ex);
                }
            }
        }

        #endregion

        #region BaseAnalyzer overrides

        protected override void CommandComplete(SqlDataReader r)
        {
            // Cancellation is checked before the reader is read.
            CheckCancelled();
            //
            //  interpret the Out of Date Stats query
            //
            InterpretOutOfDateStats(r);
        }

        #endregion

    } // end class OutOfDateStatsAnalyzer
} // end namespace Melretro.BelreTor.AnalysisEngine.DBObject.Analyzers
