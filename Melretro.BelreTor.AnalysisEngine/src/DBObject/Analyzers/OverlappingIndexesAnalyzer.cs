/*
 * Reads the result sets of the version-specific "OverlappingIndexes" batch into one
 * OverlappingIndexesSnapshot and adds it to the analyzer's snapshots. CommandComplete, the
 * override through which the reader arrives, checks for cancellation and hands the reader to
 * InterpretOverlappingIndexes. Each row pairs an index with the index it duplicates and goes into
 * either the exact or the partial duplicate table, with the schema name resolved through the
 * shared SQLSchemaNameHelper. Any exception while reading is recorded through AddException, and no
 * snapshot is added for that run.
 */
using System;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.BelreTor.AnalysisEngine.Batches;
using System.Data.SqlClient;
using BBS.TracerX;
using Melretro.BelreTor.Common;

namespace Melretro.BelreTor.AnalysisEngine.DBObject.Analyzers
{
    class OverlappingIndexesAnalyzer : BaseDBOAnalyzer
    {
        private IServerOverview _so;
        private double _serverUpDays;

        private OverlappingIndexesAnalyzer()
            : base() { }

        /// <summary>
        /// The batch text is chosen by name and server version, so the columns read below must
        /// match what that version's batch returns.
        /// </summary>
        public OverlappingIndexesAnalyzer(
            ServerVersion ver, SqlConnection conn, SQLSchemaNameHelper ssnh, IServerOverview so)
            : base(BatchFinder.GetBatch("OverlappingIndexes", ver), conn, ssnh)
        {
            _so = so;
        }

        /// <summary>
        /// Result sets come in pairs: exact duplicates, then partial duplicates. The first pair is
        /// always read; the loop repeats while the next exact duplicate set has rows.
        /// </summary>
        private void InterpretOverlappingIndexes(SqlDataReader datareader)
        {
            OverlappingIndexesSnapshot oi;
            using (LOG.DebugCall("InterpretOverlappingIndexes"))
            {
                try
                {
                    // Created once before the loop, so every pass appends to the same two tables
                    // of a single snapshot.
                    oi = new OverlappingIndexesSnapshot(_ssnh.Info);
                    do
                    {
                        // Exact duplicates: values are assigned by position, so the argument order
                        // must match the column order of DuplicateIndexInfo. The schema name is
                        // looked up through _ssnh by ObjectID in the connection's current
                        // database, not taken from a column.
                        while (datareader.Read())
                        {
                            oi.DuplicateIndexInfo.Rows.Add(
                                DataHelper.ToString(datareader, "DupIndex"),
                                DataHelper.ToString(datareader, "DatabaseName"),
                                _ssnh.GetSchemaName(DataHelper.ToLong(datareader, "ObjectID"), _conn.Database),
                                DataHelper.ToString(datareader, "TableName"),
                                DataHelper.ToString(datareader, "IndexName"),
                                DataHelper.ToInt32(datareader, "IndexId"),
                                DataHelper.ToBoolean(datareader, "IndexUnique"),
                                DataHelper.ToBoolean(datareader, "IndexPrimaryKey"),
                                DataHelper.ToLong(datareader, "IndexUsage"),
                                DataHelper.ToLong(datareader, "IndexUpdates"),
                                DataHelper.ToInt32(datareader, "IndexKeySize"),
                                DataHelper.ToInt32(datareader, "IndexForeignKeys"),
                                DataHelper.ToString(datareader, "DupIndexName"),
                                DataHelper.ToInt32(datareader, "DupIndexId"),
                                DataHelper.ToBoolean(datareader, "DupIndexUnique"),
                                DataHelper.ToBoolean(datareader, "DupIndexPrimaryKey"),
                                DataHelper.ToLong(datareader, "DupIndexUsage"),
                                DataHelper.ToLong(datareader, "DupIndexUpdates"),
                                DataHelper.ToInt32(datareader, "DupIndexKeySize"),
                                DataHelper.ToInt32(datareader, "DupIndexForeignKeys")
                            );
                        }

                        // The partial-duplicate set follows each exact set; if the batch returns
                        // no further set, only exact duplicates are recorded for this pass.
                        if (datareader.NextResult())
                        {
                            while (datareader.Read())
                            {
                                // The order differs from the exact table: usage and updates come
                                // before the unique flags, key sizes are read as long, and column
                                // lists are included. The order must follow
                                // PartialDuplicateIndexInfo's own columns.
                                oi.PartialDuplicateIndexInfo.Rows.Add(
                                    DataHelper.ToString(datareader, "DupIndex"),
                                    DataHelper.ToString(datareader, "DatabaseName"),
                                    _ssnh.GetSchemaName(DataHelper.ToLong(datareader, "ObjectID"), _conn.Database),
                                    DataHelper.ToString(datareader, "TableName"),
                                    DataHelper.ToString(datareader, "IndexName"),
                                    DataHelper.ToInt32(datareader, "IndexId"),
                                    DataHelper.ToLong(datareader, "IndexUsage"),
                                    DataHelper.ToLong(datareader, "IndexUpdates"),
                                    DataHelper.ToLong(datareader, "IndexKeySize"),
                                    DataHelper.ToBoolean(datareader, "IndexUnique"),
                                    DataHelper.ToBoolean(datareader, "IndexPrimaryKey"),
                                    DataHelper.ToInt32(datareader, "IndexForeignKeys"),
                                    DataHelper.ToString(datareader, "IndexIncludeCols"),
                                    DataHelper.ToString(datareader, "IndexCols"),
                                    DataHelper.ToString(datareader, "DupIndexName"),
                                    DataHelper.ToLong(datareader, "DupIndexUsage"),
                                    DataHelper.ToLong(datareader, "DupIndexUpdates"),
                                    DataHelper.ToInt32(datareader, "DupIndexId"),
                                    DataHelper.ToBoolean(datareader, "DupIndexUnique"),
                                    DataHelper.ToBoolean(datareader, "DupIndexPrimaryKey"),
                                    DataHelper.ToLong(datareader, "DupIndexKeySize"),
                                    DataHelper.ToInt32(datareader, "DupIndexForeignKeys"),
                                    DataHelper.ToString(datareader, "DupIndexIncludeCols"),
                                    DataHelper.ToString(datareader, "DupIndexCols")
                                );
                            }
                        }
                        // Moves to the next exact-duplicate set, which the loop condition then
                        // tests. An empty set ends reading, and any set after it is ignored.
                        // Example: sets E1, P1, E2 (empty), P2 yield rows from E1 and P1 only. The
                        // first exact set is always read, even when it is empty.
                        datareader.NextResult();
                    } while (datareader.HasRows);

                    // Reached only when every set was read without an exception, so a failure
                    // never leaves a half-filled snapshot in snapshots.
                    snapshots.Add(oi);
                }
                catch (Exception e)
                {
                    // The error is recorded, not rethrown, and the partly filled snapshot is
                    // dropped.
                    AddException(e);
                }
            }
        }

        /// <summary>
        /// Cancellation is checked before any row is read.
        /// </summary>
        protected override void CommandComplete(SqlDataReader r)
        {
            CheckCancelled();
            InterpretOverlappingIndexes(r);
        }
    }
}
