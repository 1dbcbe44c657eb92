/*
 * Collects the tables reported by the large table statistics batch into a snapshot, one row per
 * table. CommandComplete checks for cancellation and passes the reader to
 * InterpretLargeTableStats. That method reads a single result set and adds the snapshot even when
 * it has no rows; exceptions are recorded with AddException instead.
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
    // Analyzes large table statistics and has the ability to create a snapshot
    //
    internal class LargeTableStatsAnalyzer : BaseDBOAnalyzer
    {
        #region construction and initializtion

        //
        // private
        // no parameterless constructor
        //
        private LargeTableStatsAnalyzer()
        {}

        /// <summary>
        /// Server version given to the constructor, which also uses it to pick the batch.
        /// </summary>
        ServerVersion ver;


        //
        // externally visable contructor
        //
        public LargeTableStatsAnalyzer(
            ServerVersion ver, SqlConnection conn, SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("LargeTableStats", ver), conn, ssnh)
        {
            this.ver = ver;
        }

        #endregion

        #region private methods

        //
        // Called when s SqlDataReader is ready to be interpreted
        //
        private void InterpretLargeTableStats(SqlDataReader datareader)
        {
            using (LOG.DebugCall("InterpretLargeTableStats"))
            {
                try
                {
                    LargeTableStatsSnapshot snapshot = new LargeTableStatsSnapshot(_ssnh.Info);

                    // The snapshot columns DatabaseName, Schema and Table are filled by position
                    // from the reader's dbname, SchemaName and TableName, so the names differ but
                    // the order must stay aligned.
                    snapshot.LargeTableStatsInfo.Columns.Add("DatabaseName", typeof(string));
                    snapshot.LargeTableStatsInfo.Columns.Add("Schema", typeof(string));
                    snapshot.LargeTableStatsInfo.Columns.Add("Table", typeof(string));
                    while (datareader.Read())
                    {
                        snapshot.LargeTableStatsInfo.Rows.Add(new object[]
										{
                                            datareader.ToString("dbname"),
                                            GetSchemaName(datareader, "SchemaName"),
                                            datareader.ToString("TableName")
										});
                    }
                    // Reached even with zero rows, so an empty snapshot is still added.
                    snapshots.Add(snapshot);
                }
                catch (Exception ex)
                {
                    // On failure no snapshot is added, and the exception is kept through
                    // AddException.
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
            //  interpret the Large Table Stats query
            //
            InterpretLargeTableStats(r);


        }

        #endregion

    } // end class LargeTableStatsAnalyzer
} // end namespace Melretro.BelreTor.AnalysisEngine.DBObject.Analyzers
