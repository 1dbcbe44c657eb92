/*
 * Finds non-incremental column statistics on partitioned tables and pairs each one with a script
 * and an undo script. The interpreter reads the edition from the first result set. Only for an
 * edition containing "enterprise" does it read the statistics from the second result set and the
 * scripts from the third. It then copies each script pair onto its statistics row by matching
 * table name and statistics name. The snapshot is added for every edition, so a non-enterprise
 * server gets one with three columns and no rows. CommandComplete wraps the cancellation check and
 * interpretation in an info-level log scope.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using BBS.TracerX;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.BelreTor.AnalysisEngine.Batches;

namespace Melretro.BelreTor.AnalysisEngine.DBObject.Analyzers
{
    //
    // Analyzes non incremental column statistics on partitioned tables and has the ability to create a snapshot
    //
    internal class NonIncrementalColumnStatAnalyzer : BaseDBOAnalyzer
    {
       /// <summary>
       /// Class-wide logger used only for the CommandComplete log scope; the interpreter logs
       /// through LOG.
       /// </summary>
       private static Logger _logX = Logger.GetLogger("NonIncrementalColumnStatAnalyzer");
        
        #region construction and initializtion

        //
        // private
        // no parameterless constructor
        //
        private NonIncrementalColumnStatAnalyzer()
        {}

        /// <summary>
        /// Server version from the constructor, which also selects the batch.
        /// </summary>
        ServerVersion ver;


        //
        // externally visable contructor
        //
        public NonIncrementalColumnStatAnalyzer(
            ServerVersion ver, SqlConnection conn, SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("NonIncrementalColumnStatOnPartitionedTable", ver), conn, ssnh)
        {
            this.ver = ver;
        }

        #endregion

        #region private methods

        //
        // Called when s SqlDataReader is ready to be interpreted
        //
        private void InterpretNonIncrementalColumnStats(SqlDataReader datareader)
        {
            using (LOG.DebugCall("InterpretNonIncrementalColumnStat"))
            {
                try
                {
                    NonIncrementalColumnStatSnapshot snapshot = new NonIncrementalColumnStatSnapshot(_ssnh.Info);
                    // StateName holds the reader's StatsName value, and the script lookup below
                    // relies on this column name.
                    snapshot.NonIncrementalColumnStatInfo.Columns.Add("Database", typeof (string));
                    snapshot.NonIncrementalColumnStatInfo.Columns.Add("TableName", typeof (string));
                    snapshot.NonIncrementalColumnStatInfo.Columns.Add("StateName", typeof (string));
                    // The first result set carries the edition in column 0; a NULL leaves Edition
                    // as the snapshot already had it.
                    if (datareader.Read())
                    {
                        if (!datareader.IsDBNull(0))
                            snapshot.Edition = datareader.GetString(0);
                    }

                    //Only Retrieve the data if the server is an Enterprise edition
                    if (snapshot.Edition.ToLower().Contains("enterprise"))
                    {
                        datareader.NextResult();
                        while (datareader.Read())
                        {
                            snapshot.NonIncrementalColumnStatInfo.Rows.Add(new object[]
                                {
                                    datareader.ToString("DatabaseName"),
                                    datareader.ToString("TableName"),
                                    datareader.ToString("StatsName")
                                });
                        }
                        // Temporary lookup of scripts for each statistic; it is never attached to
                        // the snapshot.
                        DataTable scriptTable = new DataTable();
                        scriptTable.Columns.Add("TableName", typeof (string));
                        scriptTable.Columns.Add("StateName", typeof (string));
                        scriptTable.Columns.Add("OptiScript", typeof (string));
                        scriptTable.Columns.Add("UndoScript", typeof (string));
                        datareader.NextResult();
                        while (datareader.Read())
                        {
                            scriptTable.Rows.Add(new object[]
                                {
                                    datareader.ToString("TableName"),
                                    datareader.ToString("StatsName"),
                                    datareader.ToString("DropCreateSQL"),
                                    datareader.ToString("RollBackSQL")
                                });
                        }
                        // The script columns are added after rows exist, so each existing row
                        // holds DBNull in them until the loop fills it.
                        snapshot.NonIncrementalColumnStatInfo.Columns.Add("OptiScript");
                        snapshot.NonIncrementalColumnStatInfo.Columns.Add("UndoScript");
                        for (int i = 0; i < snapshot.NonIncrementalColumnStatInfo.Rows.Count; i++)
                        {
                            // Quotes are doubled for the Select filter, so a table named Sales'Q1
                            // becomes 'Sales''Q1'. Matching uses table and statistics name only,
                            // not database.
                            DataRow[] rws =
                                scriptTable.Select("TableName = '" + Convert.ToString(snapshot.NonIncrementalColumnStatInfo.Rows[i]["TableName"]).Replace("'", "''") + "' AND StateName = '" +
                                                   Convert.ToString(snapshot.NonIncrementalColumnStatInfo.Rows[i]["StateName"]).Replace("'", "''") + "'");
                            // Takes the first match. If no script row matches, rws is empty and
                            // the index throws, and the catch below records it with no snapshot
                            // added.
                            snapshot.NonIncrementalColumnStatInfo.Rows[i]["OptiScript"] = rws[0]["OptiScript"];
                            snapshot.NonIncrementalColumnStatInfo.Rows[i]["UndoScript"] = rws[0]["UndoScript"];
                        }
                    }
                    // This is outside the enterprise check, so every edition that gets this far
                    // produces a snapshot.
                    snapshots.Add(snapshot);
                }
                catch (Exception ex)
                {
                    AddException(ex);
                }
            }
        }

        #endregion

        #region BaseAnalyzer overrides

        protected override void CommandComplete(SqlDataReader r)
        {
            // Info-level log scope around the whole completion step.
            using (_logX.InfoCall("NonIncrementalColumnStatAnalyzer.CommandComplete"))
            {
                CheckCancelled();
                //
                //  interpret the Non Incremental Column Stats query
                //
                InterpretNonIncrementalColumnStats(r);
                            }
        }

        #endregion
    } // end class NonIncrementalColumnStatAnalyzer
} // end namespace Melretro.BelreTor.AnalysisEngine.DBObject.Analyzers
