/*
 * Gathers hash-index statistics from the "HashIndex" batch into a HashIndexSnapshot that holds two
 * tables. The first result set gives the server edition. When that text contains "enterprise",
 * ignoring case, the second result set fills HashIndexInfo with bucket counts, empty-bucket
 * percent and chain lengths per index, and the third fills ScannedHashIndexInfo with index names.
 * The snapshot is added even when the edition does not match, with both tables defined but empty.
 * An exception while reading goes to AddException and no snapshot is added.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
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
    internal class HashIndexAnalyzer : BaseDBOAnalyzer
    {
        private const int minimumTotalBucketCount = 1000000;

        private const int emptyBucketPercentLimitForFewBucketsReco = 10;
        private const int emptyBucketPercentLimitForTooManyBucketsReco = 67;
        private const int emptyBucketPercentLimitForLargeDuplicateKeyReco = 10;
        private const int avgChainLengthLimit = 10;
        private ServerVersion ver;
        private HashIndexAnalyzer()
            : base()
        {
        }

        public HashIndexAnalyzer(ServerVersion ver, SqlConnection conn, Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers.SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("HashIndex", ver), conn, ssnh)
        {
            this.ver = ver;
        }


        private void InterpretHashIndex(SqlDataReader datareader)
        {

            using (Logger.CallEnder fname = LOG.DebugCall("InterpretHashIndex"))
            {
                try
                {
                    // Both tables get their columns before any reading, so even a non-Enterprise
                    // server yields tables with a known shape.
                    HashIndexSnapshot hashIndexSnapshot = new HashIndexSnapshot(_ssnh.Info);
                    hashIndexSnapshot.HashIndexInfo.Columns.Add("DatabaseName", typeof(string));
                    hashIndexSnapshot.HashIndexInfo.Columns.Add("SchemaName", typeof(string));
                    hashIndexSnapshot.HashIndexInfo.Columns.Add("TableName", typeof(string));
                    hashIndexSnapshot.HashIndexInfo.Columns.Add("IndexName", typeof(string));
                    hashIndexSnapshot.HashIndexInfo.Columns.Add("total_bucket_count", typeof(long));
                    hashIndexSnapshot.HashIndexInfo.Columns.Add("empty_bucket_count", typeof(long));
                    hashIndexSnapshot.HashIndexInfo.Columns.Add("EmptyBucketPercent", typeof(double));
                    hashIndexSnapshot.HashIndexInfo.Columns.Add("avg_chain_length", typeof(long));
                    hashIndexSnapshot.HashIndexInfo.Columns.Add("max_chain_length", typeof(long));
                    hashIndexSnapshot.ScannedHashIndexInfo.Columns.Add("DatabaseName", typeof(string));
                    hashIndexSnapshot.ScannedHashIndexInfo.Columns.Add("SchemaName", typeof(string));
                    hashIndexSnapshot.ScannedHashIndexInfo.Columns.Add("TableName", typeof(string));
                    hashIndexSnapshot.ScannedHashIndexInfo.Columns.Add("IndexName", typeof(string));
                    // If the first result set has no row or holds NULL, Edition keeps whatever
                    // value the snapshot constructor gave it.
                    if (datareader.Read())
                    {
                        if (!datareader.IsDBNull(0))
                        {
                            hashIndexSnapshot.Edition = datareader.GetString(0);
                        }
                    }
                    // The match is case-insensitive. "Enterprise Edition" lowercases to text
                    // containing "enterprise"; "Express Edition" does not, so both later result
                    // sets are skipped.
                    if (hashIndexSnapshot.Edition.ToLower().Contains("enterprise"))
                    {
                        // Moves from the edition result set to the per-index statistics. The batch
                        // must return its result sets in this order: edition, statistics, then
                        // scanned indexes.
                        datareader.NextResult();
                        while (datareader.Read())
                        {
                            // Values are assigned by position to the nine HashIndexInfo columns
                            // added above, so this argument order must track them.
                            hashIndexSnapshot.HashIndexInfo.Rows.Add(
                               DataHelper.ToString(datareader, "DatabaseName"),
                               DataHelper.ToString(datareader, "SchemaName"),
                               DataHelper.ToString(datareader, "TableName"),
                               DataHelper.ToString(datareader, "IndexName"),
                               DataHelper.ToLong(datareader, "total_bucket_count"),
                               DataHelper.ToLong(datareader, "empty_bucket_count"),
                               DataHelper.ToDouble(datareader, "EmptyBucketPercent"),
                               DataHelper.ToLong(datareader, "avg_chain_length"),
                               DataHelper.ToLong(datareader, "max_chain_length"));
                        }
                        // Advances to the third result set, which lists scanned hash indexes.
                        datareader.NextResult();
                        while (datareader.Read())
                        {
                            // The database name is read from a column named "dbname" but lands in
                            // the "DatabaseName" column of ScannedHashIndexInfo, because placement
                            // is by position.
                            hashIndexSnapshot.ScannedHashIndexInfo.Rows.Add(
                               DataHelper.ToString(datareader, "dbname"),
                               DataHelper.ToString(datareader, "SchemaName"),
                               DataHelper.ToString(datareader, "TableName"),
                               DataHelper.ToString(datareader, "IndexName"));
                        }
                    }

                    // This runs after the edition check, so a snapshot is stored for every server
                    // whose rows were read without error.
                    snapshots.Add(hashIndexSnapshot);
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
            // Cancellation is checked before the reader is interpreted.
            CheckCancelled();
            InterpretHashIndex(r);
        }


    }
}
