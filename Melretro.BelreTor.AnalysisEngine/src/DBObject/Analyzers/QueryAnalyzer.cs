/*
 * Turns the result sets of the version-specific "QueryAnalyzer" batch into a QueryAnalyzerSnapshot
 * holding a database name, a state value and five lists of affected query batches, labelled Q46 to
 * Q50. CommandComplete checks for cancellation and passes the reader to InterpretQueryAnalyzer,
 * which walks the sets strictly in order with NextResult. The five lists are read only when the
 * state value is not zero. Each non-empty query text becomes an AffectedBatch holding a short
 * label and the full text. Errors are recorded through AddException, and then no snapshot is
 * added.
 */
using System;
using System.Text;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.BelreTor.AnalysisEngine.Batches;
using System.Data.SqlClient;
using BBS.TracerX;
using Melretro.BelreTor.Common.Recommendations;
using System.Data.Common;

namespace Melretro.BelreTor.AnalysisEngine.DBObject.Analyzers
{
    class QueryAnalyzer : BaseDBOAnalyzer
    {
        ServerVersion ver;

        private QueryAnalyzer()
            : base() { }

        /// <summary>
        /// The batch is looked up by name and server version, and the number and order of its
        /// result sets must line up with the NextResult calls below.
        /// </summary>
        public QueryAnalyzer(
            ServerVersion ver, SqlConnection conn, SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("QueryAnalyzer", ver), conn, ssnh)
        {
            this.ver = ver;
        }

        private void InterpretQueryAnalyzer(SqlDataReader datareader)
        {
            QueryAnalyzerSnapshot qas;

            using (LOG.DebugCall("InterpretQueryAnalyzer"))
            {
                try
                {
                    qas = new QueryAnalyzerSnapshot(_ssnh.Info);

                    #region 46, 47, 48
                    // First set: only the first column of the first row is read, and a NULL leaves
                    // Dbname unset.
                    if (datareader.Read())
                    {
                        if (!datareader.IsDBNull(0)) { qas.Dbname = datareader.GetString(0); }
                    }
                    datareader.NextResult();

                    // Second set: if several rows come back, the last row's actual_state wins.
                    // With no rows, ActualState keeps whatever value the new snapshot starts with.
                    while (datareader.Read())
                    {
                        qas.ActualState = DataHelper.ToInt32(datareader, "actual_state");
                    }
                    #endregion
                    // A zero state skips every remaining set, so the five AffectedBatches lists
                    // are not assigned here and the snapshot carries only the name and the state.
                    if(qas.ActualState != 0)
                    {
                    #region 46
                    qas.AffectedBatchesQ46 = new AffectedBatches();
                    datareader.NextResult();
                    // These two variables are shared by all five blocks below and overwritten on
                    // every row, so each AffectedBatch gets the values of its own row.
                    string sqlText = "";
                    string queryText = "";
                    // Third set (Q46) is read from query_sql_text, and null or empty texts are
                    // skipped.
                    while (datareader.Read())
                    {
                        queryText = DataHelper.ToString(datareader, "query_sql_text");
                        if(!String.IsNullOrEmpty(queryText)) { 
                        // The label is the first 50 characters plus "....". A 120-character text
                        // gives a 54-character label. A 30-character text is kept whole and still
                        // gets "...." appended, giving 34 characters.
                        if (queryText.Length > 50)
                        {
                            sqlText = queryText.Substring(0, 50) + "....";
                        }
                        else
                        {
                            sqlText = queryText.Substring(0, queryText.Length) + "....";
                        }
                        AffectedBatch affectedBatch = new AffectedBatch(sqlText, queryText);
                        qas.AffectedBatchesQ46.Add(affectedBatch);
                        }
                    }
                    #endregion

                    #region Q47
                    // Fourth set (Q47) uses the same column and labelling as Q46.
                    qas.AffectedBatchesQ47= new AffectedBatches();
                    datareader.NextResult();
                    while (datareader.Read())
                    {
                        queryText = DataHelper.ToString(datareader, "query_sql_text");
                        if (!String.IsNullOrEmpty(queryText))
                        { 
                        if (queryText.Length > 50)
                        {
                            sqlText = queryText.Substring(0, 50) + "....";
                        }
                        else
                        {
                            sqlText = queryText.Substring(0, queryText.Length) + "....";
                        }
                        AffectedBatch affectedBatch = new AffectedBatch(sqlText, queryText);
                        qas.AffectedBatchesQ47.Add(affectedBatch);
                        }
                    }
                    #endregion

                    #region 48
                    // Fifth set (Q48) uses the same column and labelling again.
                    qas.AffectedBatchesQ48 = new AffectedBatches();
                    datareader.NextResult();
                    while (datareader.Read())
                    {
                        queryText = DataHelper.ToString(datareader, "query_sql_text");
                        if (!String.IsNullOrEmpty(queryText))
                        { 
                        if (queryText.Length > 50)
                        {
                            sqlText = queryText.Substring(0, 50) + "....";
                        }
                        else
                        {
                            sqlText = queryText.Substring(0, queryText.Length) + "....";
                        }
                        AffectedBatch affectedBatch = new AffectedBatch(sqlText, queryText);
                        qas.AffectedBatchesQ48.Add(affectedBatch);
                        }
                    }
                    #endregion

                    #region 49, 50
                    // Sixth set (Q49) reads the query_text column instead of query_sql_text.
                    qas.AffectedBatchesQ49 = new AffectedBatches();
                    datareader.NextResult();
                    while (datareader.Read())
                    {
                        queryText = DataHelper.ToString(datareader, "query_text");
                        if (!String.IsNullOrEmpty(queryText))
                        {
                        if (queryText.Length > 50)
                        {
                            sqlText = queryText.Substring(0, 50) + "....";
                        }
                        else
                        {
                            sqlText = queryText.Substring(0, queryText.Length) + "....";
                        }
                        AffectedBatch affectedBatch = new AffectedBatch(sqlText, queryText);
                        qas.AffectedBatchesQ49.Add(affectedBatch);
                        }
                    }

                    // Seventh set (Q50) reads the SQLText column. The 50-character labelling is
                    // the same in every block.
                    qas.AffectedBatchesQ50 = new AffectedBatches();
                    datareader.NextResult();
                    while (datareader.Read())
                    {
                        queryText = DataHelper.ToString(datareader, "SQLText");
                        if (!String.IsNullOrEmpty(queryText))
                        { 
                        if (queryText.Length > 50)
                        {
                            sqlText = queryText.Substring(0, 50) + "....";
                        }
                        else
                        {
                            sqlText = queryText.Substring(0, queryText.Length) + "....";
                        }
                        AffectedBatch affectedBatch = new AffectedBatch(sqlText, queryText);
                        qas.AffectedBatchesQ50.Add(affectedBatch);
                        }
                    }
                    #endregion
                    }
                    // Added whether or not the query lists were read, but only when no exception
                    // occurred.
                    snapshots.Add(qas);
                }
                catch (Exception e)
                {
                    AddException(e);
                }
            }
        }

        protected override void CommandComplete(SqlDataReader r)
        {
            // Cancellation is checked before the reader is touched.
            CheckCancelled();
            InterpretQueryAnalyzer(r);
        }
    }
}
