/*
 * Turns the result rows of the "DisabledIndexes" batch into a DisabledIndexesSnapshot. The
 * constructor picks that batch for the given server version and passes it, the connection and the
 * schema-name helper to BaseDBOAnalyzer. When results arrive, CommandComplete checks for
 * cancellation, then InterpretDisabledIndexes copies every row into the snapshot's DataTable and
 * adds the finished snapshot to the inherited snapshots list. An exception while reading is passed
 * to AddException rather than thrown onward.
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
    internal class DisabledIndexAnalyzer : BaseDBOAnalyzer
    {
        /// <summary>
        /// The zero-based column index in the result set of what to check for in the batch results.
        /// </summary>
        private const int colDatabaseName = 0;
        private const int colObjectID = 1;
        private const int colTableName = 2;
        private const int colIndexName = 3;
        private const int colIndexId = 4;
        private const int colIsDisabled = 5;
        private const int colIsHypothetical = 6;

        // Don't use default constructor
        private DisabledIndexAnalyzer() : base()
        {
        }
        /// <summary>
        /// The batch is looked up by the name "DisabledIndexes" together with ver before the base
        /// constructor runs, so the query text depends on the server version.
        /// </summary>
        public DisabledIndexAnalyzer(ServerVersion ver, SqlConnection conn, Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers.SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("DisabledIndexes", ver), conn, ssnh)
        {

        }

        private void InterpretDisabledIndexes(SqlDataReader datareader)
        {

            // The using block disposes the CallEnder on every exit path, including after an
            // exception is caught below.
            using (Logger.CallEnder fname = LOG.DebugCall("InterpretDisabledIndexes"))
            {
                try
                {
                    // Columns are added in the same order as the values passed to Rows.Add below.
                    // DataTable assigns those values by position, so reordering only one of the
                    // two lists would put values in the wrong column or fail a type conversion.
                    DisabledIndexesSnapshot disabledIndexesSnapshot = new DisabledIndexesSnapshot(_ssnh.Info);
                    disabledIndexesSnapshot.DisabledIndexes.Columns.Add("DatabaseName", typeof(string));
                    disabledIndexesSnapshot.DisabledIndexes.Columns.Add("Schema", typeof(string));
                    disabledIndexesSnapshot.DisabledIndexes.Columns.Add("TableName", typeof(string));
                    disabledIndexesSnapshot.DisabledIndexes.Columns.Add("IndexName", typeof(string));
                    disabledIndexesSnapshot.DisabledIndexes.Columns.Add("index_id", typeof(long));
                    disabledIndexesSnapshot.DisabledIndexes.Columns.Add("is_disabled", typeof(bool));
                    disabledIndexesSnapshot.DisabledIndexes.Columns.Add("is_hypothetical", typeof(bool));

                    // Each reader row becomes one table row. An empty result set still yields a
                    // snapshot whose table has the seven columns and no rows.
                    while (datareader.Read())
                    {
                        // The schema is read through GetSchemaName and the other fields through
                        // DataHelper by column name, so the batch must return columns with exactly
                        // these names.
                        disabledIndexesSnapshot.DisabledIndexes.Rows.Add(
                            DataHelper.ToString(datareader, "DatabaseName"),
                            GetSchemaName(datareader, "Schema"),
                            DataHelper.ToString(datareader, "TableName"),
                            DataHelper.ToString(datareader, "IndexName"),
                            DataHelper.ToLong(datareader, "index_id"),
                            DataHelper.ToBoolean(datareader, "is_disabled"),
                            DataHelper.ToBoolean(datareader, "is_hypothetical"));

                    }
                    // Reached only when every row was read without error, so a failure partway
                    // through leaves no partial snapshot in the list.
                    snapshots.Add(disabledIndexesSnapshot);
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
            InterpretDisabledIndexes(r);
        }
    }
}
