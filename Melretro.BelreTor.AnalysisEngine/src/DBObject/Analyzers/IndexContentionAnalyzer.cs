/*
 * Turns the three result sets of the index contention batch into one snapshot with separate tables
 * for page latch, page lock and row lock waits. CommandComplete checks for cancellation and hands
 * the reader to InterpretIndexContention. That method defines each table's columns and fills it
 * from the matching result set in a fixed order: latch rows from the first set, page lock rows
 * from the second and row lock rows from the third. A missing second or third result set leaves
 * that table with columns but no rows, and the snapshot is still added. Exceptions are stored with
 * AddException rather than thrown, and the ordinal constants at the end describe the column
 * positions of those result sets.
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
    // Analyzes index contention (page latch, page lock and row lock waits) and has the ability to create a snapshot
    //
    internal class IndexContentionAnalyzer : BaseDBOAnalyzer
    {
        #region fields

        /// <summary>
        /// Server overview supplied by the caller, kept for the life of the analyzer.
        /// </summary>
        IServerOverview _so;
        private long _minThreshold;
        private ulong _serverUpSeconds;
        #endregion

        #region construction and initializtion

        //
        // private
        // no parameterless constructor
        //
        private IndexContentionAnalyzer()
        {}

        //
        // externally visable contructor
        //
        public IndexContentionAnalyzer(
            ServerVersion ver, SqlConnection conn, SQLSchemaNameHelper ssnh,IServerOverview so)
            : base(BatchFinder.GetBatch("IndexContention", ver), conn, ssnh)
        {
            // Only the server overview is stored; the version is used just to pick the batch.
            _so = so;
        }

        #endregion

        #region private methods

        //
        // Called when s SqlDataReader is ready to be interpreted
        //
        private void InterpretIndexContention(SqlDataReader datareader)
        {
            using (LOG.DebugCall("InterpretIndexContention"))
            {
                try
                {
                    // One snapshot holds all three tables, and they start without these columns,
                    // so each block below defines a layout before its rows are added.
                    IndexContentionSnapshot snapshot = new IndexContentionSnapshot(_ssnh.Info);
                    // Column order must match the positional values in the Rows.Add call that
                    // follows; Partition is an int and the average is a decimal.
                    snapshot.PageLatchIndexContention.Columns.Add("DatabaseName", typeof(string));
                    snapshot.PageLatchIndexContention.Columns.Add("Schema", typeof(string));
                    snapshot.PageLatchIndexContention.Columns.Add("TableName", typeof(string));
                    snapshot.PageLatchIndexContention.Columns.Add("IndexName", typeof(string));
                    snapshot.PageLatchIndexContention.Columns.Add("Partition", typeof(int));                    
                    snapshot.PageLatchIndexContention.Columns.Add("PageLatchWaitCount", typeof(long));                    
                    snapshot.PageLatchIndexContention.Columns.Add("PageLatchWaitInMs", typeof(long));
                    snapshot.PageLatchIndexContention.Columns.Add("AvgPageLatchWaitInMs", typeof(decimal));

                    // First result set: one row per index partition with page latch waits; if it
                    // has no rows, this table stays empty.
                    while (datareader.Read())
                    {
                        // Schema goes through the base helper GetSchemaName rather than a plain
                        // string read like the other names.
                        snapshot.PageLatchIndexContention.Rows.Add(new object[]
										{
												datareader.ToString("DatabaseName"),
                                                GetSchemaName(datareader, "Schema"),
												datareader.ToString("TableName"),                                                
                                                datareader.ToString("IndexName"),                                              
                                                datareader.ToInt32("Partition"),
                                                datareader.ToLong("PageLatchWaitCount"),                                                
                                                datareader.ToLong("PageLatchWaitInMs"),
                                                datareader.ToDecimal("AvgPageLatchWaitInMs")
										});
                    }

                    // Page lock columns are added before checking for a second result set, so the
                    // table has its layout even when it stays empty.
                    snapshot.PageLockIndexContention.Columns.Add("DatabaseName", typeof(string));
                    snapshot.PageLockIndexContention.Columns.Add("Schema", typeof(string));
                    snapshot.PageLockIndexContention.Columns.Add("TableName", typeof(string));
                    snapshot.PageLockIndexContention.Columns.Add("IndexName", typeof(string));
                    snapshot.PageLockIndexContention.Columns.Add("Partition", typeof(int));
                    snapshot.PageLockIndexContention.Columns.Add("PageLockCount", typeof(long));
                    snapshot.PageLockIndexContention.Columns.Add("PageLockWaitCount", typeof(long));
                    snapshot.PageLockIndexContention.Columns.Add("PageLockPercent", typeof(decimal));
                    snapshot.PageLockIndexContention.Columns.Add("PageLockWaitInMs", typeof(long));
                    snapshot.PageLockIndexContention.Columns.Add("AvgPageLockWaitInMs", typeof(decimal));

                    // NextResult returns false when the batch produced no further result set,
                    // which skips the page lock rows.
                    if (datareader.NextResult())
                    {
                        while (datareader.Read())
                        {
                            // Each row adds the lock count, wait count, percent, total wait and
                            // average wait, in the column order defined above.
                            snapshot.PageLockIndexContention.Rows.Add(new object[]
										{
												datareader.ToString("DatabaseName"),
                                                GetSchemaName(datareader, "Schema"),
												datareader.ToString("TableName"),                                                
                                                datareader.ToString("IndexName"),                                              
                                                datareader.ToInt32("Partition"),
                                                datareader.ToLong("PageLockCount"),                                                
                                                datareader.ToLong("PageLockWaitCount"),
                                                datareader.ToDecimal("PageLockPercent"),
                                                datareader.ToLong("PageLockWaitInMs"),
                                                datareader.ToDecimal("AvgPageLockWaitInMs")
										});
                        }
                    }

                    // The row lock layout mirrors the page lock one, with Row in place of Page in
                    // each measure name.
                    snapshot.RowLockIndexContention.Columns.Add("DatabaseName", typeof(string));
                    snapshot.RowLockIndexContention.Columns.Add("Schema", typeof(string));
                    snapshot.RowLockIndexContention.Columns.Add("TableName", typeof(string));
                    snapshot.RowLockIndexContention.Columns.Add("IndexName", typeof(string));
                    snapshot.RowLockIndexContention.Columns.Add("Partition", typeof(int));
                    snapshot.RowLockIndexContention.Columns.Add("RowLockCount", typeof(long));
                    snapshot.RowLockIndexContention.Columns.Add("RowLockWaitCount", typeof(long));
                    snapshot.RowLockIndexContention.Columns.Add("RowLockPercent", typeof(decimal));
                    snapshot.RowLockIndexContention.Columns.Add("RowLockWaitInMs", typeof(long));
                    snapshot.RowLockIndexContention.Columns.Add("AvgRowLockWaitInMs", typeof(decimal));

                    // The third result set, if present, supplies the row lock rows.
                    if (datareader.NextResult())
                    {
                        while (datareader.Read())
                        {
                            snapshot.RowLockIndexContention.Rows.Add(new object[]
										{
												datareader.ToString("DatabaseName"),
                                                GetSchemaName(datareader, "Schema"),
												datareader.ToString("TableName"),                                                
                                                datareader.ToString("IndexName"),                                              
                                                datareader.ToInt32("Partition"),
                                                datareader.ToLong("RowLockCount"),                                                
                                                datareader.ToLong("RowLockWaitCount"),
                                                datareader.ToDecimal("RowLockPercent"),
                                                datareader.ToLong("RowLockWaitInMs"),
                                                datareader.ToDecimal("AvgRowLockWaitInMs")
										});
                        }
                    }

                    // The snapshot is added even when every table is empty, as long as no
                    // exception was thrown above.
                    snapshots.Add(snapshot);
                }
                catch (Exception ex)
                {
                    // An exception after some rows were read drops the whole snapshot, since
                    // snapshots.Add is never reached.
                    AddException(ex);
                }
            }
        }

        #endregion

        #region BaseAnalyzer overrides

        protected override void CommandComplete(SqlDataReader r)
        {
            // Cancellation is checked before any result set is read.
            CheckCancelled();

            InterpretIndexContention(r);
        }

        #endregion

        /// <summary>
        /// Callback shape for handling one reader row at a time.
        /// </summary>
        private delegate void ProcessRow(SqlDataReader r);
    
        #region ServerOverview ColumnNames and ColumnOrdinals

        /// <summary>
        /// if the structure of pageLatchWait view changes this must also change
        /// </summary>
        private const int colDatabaseName = 0;
        /// <summary>
        /// Ordinals 0 to 4 are the key columns shared by all three result sets, and page latch
        /// measures follow at 5 to 7.
        /// </summary>
        private const int colObjectID = 1;
        private const int colTableName = 2;
        private const int colIndexName = 3;
        private const int colPartition = 4;            
        private const int colPageLatchWaitCount = 5;
        private const int colPageLatchWaitInMs = 6;
        private const int colAvgPageLatchWaitInMs = 7;

        /// <summary>
        /// The page lock result set keeps the same five key columns and puts its five measures at 5
        /// to 9. These overlap the latch ordinals, but each group describes a different result set.
        /// </summary>
        private const int colPageLockCount = 5;
        private const int colPageLockWaitCount = 6;
        private const int colPageLockPercent = 7;
        private const int colPageLockWaitInMs = 8;
        private const int colAvgPageLockWaitInMs = 9;

        /// <summary>
        /// Row lock ordinals match the page lock ones position for position.
        /// </summary>
        private const int colRowLockCount = 5;
        private const int colRowLockWaitCount = 6;
        private const int colRowLockPercent = 7;
        private const int colRowLockWaitInMs = 8;
        private const int colAvgRowLockWaitInMs = 9;


        #endregion


    } // end class IndexContentionAnalyzer
} // end namespace Melretro.BelreTor.AnalysisEngine.DBObject.Analyzers
