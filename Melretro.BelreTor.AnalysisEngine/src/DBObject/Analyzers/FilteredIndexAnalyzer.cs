/*
 * Collects the indexes reported by the "FilteredIndex" batch into a
 * FilteredColumnNotInKeyOfFilteredIndexSnapshot with four string columns: database, schema, table
 * and index name. CommandComplete checks for cancellation and then reads every row of the result
 * set. The snapshot is added to the inherited snapshots list only when reading finishes without an
 * exception; otherwise the exception goes to AddException.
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
    internal class FilteredIndexAnalyzer : BaseDBOAnalyzer
    {
        private ServerVersion ver;
        private FilteredIndexAnalyzer() : base()
        {
        }
        public FilteredIndexAnalyzer(ServerVersion ver, SqlConnection conn, Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers.SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("FilteredIndex", ver), conn, ssnh)
        {

            // ver is kept on the instance after it has been used to choose the batch.
            this.ver = ver;
        }
        private void InterpretFilteredColumnNotInKeyOfFilteredIndex(SqlDataReader datareader)
        {

            using (Logger.CallEnder fname = LOG.DebugCall("InterpretFilteredColumnNotInKeyOfFilteredIndex"))
            {
                try
                {
                    FilteredColumnNotInKeyOfFilteredIndexSnapshot FilteredColumnNotInKeyOfFilteredIndexshot = new FilteredColumnNotInKeyOfFilteredIndexSnapshot(_ssnh.Info);
                    // The four columns are filled by position in Rows.Add below, so their order
                    // here must match the argument order there.
                    FilteredColumnNotInKeyOfFilteredIndexshot.FilteredColumnNotInKeyOfFilteredIndexInfo.Columns.Add("dbname", typeof(string));
                    FilteredColumnNotInKeyOfFilteredIndexshot.FilteredColumnNotInKeyOfFilteredIndexInfo.Columns.Add("SchemaName", typeof(string));
                    FilteredColumnNotInKeyOfFilteredIndexshot.FilteredColumnNotInKeyOfFilteredIndexInfo.Columns.Add("TableName", typeof(string));
                    FilteredColumnNotInKeyOfFilteredIndexshot.FilteredColumnNotInKeyOfFilteredIndexInfo.Columns.Add("IndexName", typeof(string));
                    while (datareader.Read())
                    {
                        // The schema name is read straight from the "SchemaName" column with
                        // DataHelper.ToString, not through GetSchemaName, and the database name
                        // comes from a column named "dbname".
                        FilteredColumnNotInKeyOfFilteredIndexshot.FilteredColumnNotInKeyOfFilteredIndexInfo.Rows.Add(DataHelper.ToString(datareader, "dbname"),
                            DataHelper.ToString(datareader, "SchemaName"),
                            DataHelper.ToString(datareader, "TableName"),
                            DataHelper.ToString(datareader, "IndexName"));
                    }
                    // An empty result set still adds a snapshot whose table has the columns but no
                    // rows.
                    snapshots.Add(FilteredColumnNotInKeyOfFilteredIndexshot);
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
            // Cancellation is checked before the reader is touched.
            CheckCancelled();
            InterpretFilteredColumnNotInKeyOfFilteredIndex(r);
        }
    }
}
