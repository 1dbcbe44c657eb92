/*
 * Builds a snapshot of rarely used indexes on in-memory tables from a batch chosen by name and
 * server version. CommandComplete checks for cancellation and passes the reader to the
 * interpreter. The interpreter reads the server edition from the first result set. Only when that
 * edition contains "enterprise", in any letter case, does it move to the next result set and copy
 * each index row into the snapshot's table. Other editions add no snapshot, and any exception is
 * recorded through AddException instead of being thrown.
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
    // Analyzes inimemory table index and has the ability to create a snapshot
    //
    internal class InMemoryTableIndexAnalyzer : BaseDBOAnalyzer
    {
        #region construction and initializtion

        //
        // private
        // no parameterless constructor
        //
        private InMemoryTableIndexAnalyzer()
        {}

        /// <summary>
        /// Server version given to the constructor; the base constructor call also uses it to pick
        /// the batch.
        /// </summary>
        ServerVersion ver;


        //
        // externally visable contructor
        //
        public InMemoryTableIndexAnalyzer(
            ServerVersion ver, SqlConnection conn, SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("RarelyUsedIndexOnInMemoryTable", ver), conn, ssnh)
        {
            this.ver = ver;
        }

        #endregion

        #region private methods

        //
        // Called when s SqlDataReader is ready to be interpreted
        //
        private void InterpretRarelyUsedIndexOnInMemoryTable(SqlDataReader datareader)
        {
            using (LOG.DebugCall("InterpretRarelyUsedIndexOnInMemoryTable"))
            {
                try
                {
                    // The snapshot carries the schema helper's info, and its table starts without
                    // these columns, so the six added next define the layout.
                    RarelyUsedIndexOnInMemoryTableSnapshot snapshot = new RarelyUsedIndexOnInMemoryTableSnapshot(_ssnh.Info);
                    // Column order here must match the value order in the Rows.Add call below,
                    // because rows are added by position.
                    snapshot.RarelyUsedIndexOnInMemoryTableInfo.Columns.Add("dbname", typeof(string));
                    snapshot.RarelyUsedIndexOnInMemoryTableInfo.Columns.Add("SchemaName", typeof(string));
                    snapshot.RarelyUsedIndexOnInMemoryTableInfo.Columns.Add("TableName", typeof(string));
                    snapshot.RarelyUsedIndexOnInMemoryTableInfo.Columns.Add("IndexName", typeof(string));
                    snapshot.RarelyUsedIndexOnInMemoryTableInfo.Columns.Add("rows_returned", typeof(long));
                    snapshot.RarelyUsedIndexOnInMemoryTableInfo.Columns.Add("scans_started", typeof(long));
                    // The first result set holds the edition in column 0; a NULL there leaves
                    // Edition as the snapshot already had it.
                    if (datareader.Read())
                    {
                        if (!datareader.IsDBNull(0))
                            snapshot.Edition = datareader.GetString(0);
                    }
                    //Only Retrieve the data if the server is an Enterprise edition
                    if (snapshot.Edition.ToLower().Contains("enterprise"))
                    {

                        // Moves from the edition result set to the index rows, where rows_returned
                        // and scans_started are read as 64-bit values.
                        datareader.NextResult();
                        while (datareader.Read())
                        {
                            snapshot.RarelyUsedIndexOnInMemoryTableInfo.Rows.Add(new object[]
										{
								datareader.ToString("dbname"),
                                datareader.ToString("SchemaName"),
												 datareader.ToString("TableName"),
												 datareader.ToString("IndexName"),
                                                 datareader.ToLong("rows_returned"),
                                                 datareader.ToLong("scans_started")
										});
                        }
                        snapshots.Add(snapshot);
                    }
                }
                catch (Exception ex)
                {
                    // A failure anywhere above skips snapshots.Add, so a partly filled snapshot is
                    // not added; the exception is kept with the analyzer.
                    AddException(ex);
                }
            }
        }

        #endregion

        #region BaseAnalyzer overrides

        protected override void CommandComplete(SqlDataReader r)
        {
            // Cancellation is checked before the reader is touched.
            CheckCancelled();
            //
            //  interpret the Rarely Used Index query
            //
            InterpretRarelyUsedIndexOnInMemoryTable(r);


        }

        #endregion

    } // end class InMemoryTableIndexAnalyzer
} // end namespace Melretro.BelreTor.AnalysisEngine.DBObject.Analyzers
