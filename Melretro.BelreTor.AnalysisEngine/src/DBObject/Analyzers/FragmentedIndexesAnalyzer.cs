/*
 * Builds a FragmentedIndexesSnapshot from the "FragmentedIndexes" batch. Each row holds one index
 * partition with its fragmentation percent and page counts for the partition, the table and the
 * server buffer. The constructor selects the batch for the server version. CommandComplete checks
 * for cancellation and then hands the reader to InterpretFragmentedIndexes, which fills the
 * ten-column table and adds the snapshot to the inherited snapshots list. Reading errors are
 * recorded with AddException.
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
    internal class FragmentedIndexesAnalyzer : BaseDBOAnalyzer
    {
        // Don't use default constructor
        private FragmentedIndexesAnalyzer() : base()
        {
        }

        public FragmentedIndexesAnalyzer(ServerVersion ver, SqlConnection conn, Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers.SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("FragmentedIndexes", ver), conn, ssnh)
        {

        }

        private void InterpretFragmentedIndexes(SqlDataReader datareader)
        {

            using (Logger.CallEnder fname = LOG.DebugCall("InterpretFragmentedIndexes"))
            {
                try
                {
                    // The column types fix what each value must convert to: IndexId and Partition
                    // are int, FragPercent is double and the three page counts are long. These
                    // match the DataHelper conversions used below.
                    FragmentedIndexesSnapshot fragmentedIndexesSnapshot = new FragmentedIndexesSnapshot(_ssnh.Info);
                    fragmentedIndexesSnapshot.FragmentedIndexes.Columns.Add("DatabaseName", typeof(string));
                    fragmentedIndexesSnapshot.FragmentedIndexes.Columns.Add("Schema", typeof(string));
                    fragmentedIndexesSnapshot.FragmentedIndexes.Columns.Add("TableName", typeof(string));
                    fragmentedIndexesSnapshot.FragmentedIndexes.Columns.Add("IndexName", typeof(string));
                    fragmentedIndexesSnapshot.FragmentedIndexes.Columns.Add("IndexId", typeof(int));
                    fragmentedIndexesSnapshot.FragmentedIndexes.Columns.Add("Partition", typeof(int));
                    fragmentedIndexesSnapshot.FragmentedIndexes.Columns.Add("FragPercent", typeof(double));
                    fragmentedIndexesSnapshot.FragmentedIndexes.Columns.Add("PartitionPages", typeof(long));
                    fragmentedIndexesSnapshot.FragmentedIndexes.Columns.Add("TablePages", typeof(long));
                    fragmentedIndexesSnapshot.FragmentedIndexes.Columns.Add("TotalServerBufferPages", typeof(long));

                    // Each reader row adds one table row, and values are matched to columns by
                    // position, not by name.
                    while (datareader.Read())
                    {
                        // The schema comes through GetSchemaName and the remaining nine fields by
                        // column name, so the batch must return columns with these exact names, in
                        // addition to keeping the argument order aligned with the columns above.
                        fragmentedIndexesSnapshot.FragmentedIndexes.Rows.Add(
                            DataHelper.ToString(datareader, "DatabaseName"),
                            GetSchemaName(datareader, "Schema"),
                            DataHelper.ToString(datareader, "TableName"),
                            DataHelper.ToString(datareader, "IndexName"),
                            DataHelper.ToInt32(datareader, "IndexId"),
                            DataHelper.ToInt32(datareader, "Partition"),
                            DataHelper.ToDouble(datareader, "FragPercent"),
                            DataHelper.ToLong(datareader, "PartitionPages"),
                            DataHelper.ToLong(datareader, "TablePages"),
                            DataHelper.ToLong(datareader, "TotalServerBufferPages"));

                    }
                    // Added only after the loop completes, so an exception midway leaves snapshots
                    // unchanged.
                    snapshots.Add(fragmentedIndexesSnapshot);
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
            InterpretFragmentedIndexes(r);
        }
    }
}
