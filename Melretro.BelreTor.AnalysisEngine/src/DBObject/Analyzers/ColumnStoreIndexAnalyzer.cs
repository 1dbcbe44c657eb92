/*
 * Reports the server edition from the "ColumnStoreIndex" batch and, for editions whose name
 * contains "enterprise", the rows of its second result set. The first result set supplies the
 * edition. Only after that check is the second set read into a (DatabaseName, Schema, Table)
 * table. CommandComplete checks for cancellation and then passes the reader on.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using BBS.TracerX;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.BelreTor.AnalysisEngine.Batches;


namespace Melretro.BelreTor.AnalysisEngine.DBObject.Analyzers
{
    internal class ColumnStoreIndexAnalyzer : BaseDBOAnalyzer
    {
        private ColumnStoreIndexAnalyzer(){}
        private ServerVersion ver;
        public ColumnStoreIndexAnalyzer(ServerVersion ver, SqlConnection conn, SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("ColumnStoreIndex", ver), conn, ssnh)
        {
            this.ver = ver;
        }

        private void InterpretColumnStoreIndex(SqlDataReader datareader)
        {
            using (LOG.DebugCall("InterpretColumnStoreIndex"))
            {
                try
                {
                    // Setup snapshot
                    ColumnStoreIndexSnapshot snapshot = new ColumnStoreIndexSnapshot(_ssnh.Info);
                    // The three columns are added before any row, so the positional Rows.Add below
                    // lines up with them.
                    snapshot.ColumnStoreIndexInfo.Columns.Add("DatabaseName", typeof(string));
                    snapshot.ColumnStoreIndexInfo.Columns.Add("Schema", typeof(string));
                    snapshot.ColumnStoreIndexInfo.Columns.Add("Table", typeof(string));


                    // Only the first column of the first row is used; a NULL there leaves Edition
                    // as the snapshot constructor set it.
                    if (datareader.Read() && !datareader.IsDBNull(0))
                    {
                        snapshot.Edition = datareader.GetString(0);
                    }

                    // The edition test ignores case, so "Enterprise Edition" passes. For other
                    // editions the second result set is never read, and the saved snapshot has an
                    // empty table.
                    if (snapshot.Edition.ToLower().Contains("enterprise") && datareader.NextResult())
                    {
                        while (datareader.Read())
                        {
                            snapshot.ColumnStoreIndexInfo.Rows.Add(DataHelper.ToString(datareader, "dbname"), GetSchemaName(datareader,"SchemaName"), DataHelper.ToString(datareader, "TableName"));
                        }
                    }

                    // Save snapshot
                    snapshots.Add(snapshot);
                }
                catch (Exception ex)
                {
                    AddException(ex);
                }
            }
        }


        protected override void CommandComplete(SqlDataReader r)
        {
            CheckCancelled();
            InterpretColumnStoreIndex(r);
        }

    }
}
