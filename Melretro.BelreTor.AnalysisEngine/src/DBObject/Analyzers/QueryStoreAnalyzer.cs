/*
 * Reads the version-specific "QueryStore" batch into a QueryStoreSnapshot. The first result set
 * gives the database name, the second gives rows of actual_state, readonly_reason and
 * remaining_space, and the third gives a list of plan names. CommandComplete wraps the work in an
 * info-level trace on this class's own logger, checks for cancellation and calls
 * InterpretQueryStore. When no database name comes back, the later sets are not read, and a
 * snapshot whose QueryStoreInfo table has no rows is still added.
 */
using System;
using System.Text;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.BelreTor.AnalysisEngine.Batches;
using System.Data.SqlClient;
using BBS.TracerX;

namespace Melretro.BelreTor.AnalysisEngine.DBObject.Analyzers
{
    class QueryStoreAnalyzer : BaseDBOAnalyzer
    {
        static Logger _logX = Logger.GetLogger("QueryStoreAnalyzer");
        const int queryStoreReadOnlyState = 1;
        const int queryStoreReadOnlyReason = 65536;
        const int queryStoreRemainingSpace = 10;
        ServerVersion ver;

        private QueryStoreAnalyzer()
            : base() { }

        public QueryStoreAnalyzer(
            ServerVersion ver, SqlConnection conn, SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("QueryStore", ver), conn, ssnh)
        {
            this.ver = ver;
        }

        private void InterpretQueryStore(SqlDataReader datareader)
        {
            QueryStoreSnapshot qss;

            using (LOG.DebugCall("InterpretQueryStore"))
            {
                try
                {
                    qss = new QueryStoreSnapshot(_ssnh.Info);
                    
                    // The three columns are created here in the same order in which Rows.Add
                    // supplies values below.
                    qss.QueryStoreInfo.Columns.Add("actual_state", typeof(int));
                    qss.QueryStoreInfo.Columns.Add("readonly_reason", typeof(int));
                    qss.QueryStoreInfo.Columns.Add("remaining_space", typeof(double));
                    if (datareader.Read())
                    {
                        if (!datareader.IsDBNull(0)) { qss.DbName = datareader.GetString(0); }
                    }
                    // The database name gates the rest: without a non-empty name, only the first
                    // set is consumed.
                    if (!string.IsNullOrEmpty(qss.DbName))
                    {
                        datareader.NextResult();
                        while (datareader.Read())
                        {
                            qss.QueryStoreInfo.Rows.Add(DataHelper.ToUInt64(datareader, "actual_state"), DataHelper.ToLong(datareader, "readonly_reason"), DataHelper.ToDouble(datareader, "remaining_space"));
                        }

                        // Third set: only non-NULL values of the first column are kept, one plan
                        // name per row.
                        datareader.NextResult();
                        while (datareader.Read())
                        {
                            if (!datareader.IsDBNull(0)) { qss.PlanName.Add(datareader.GetString(0)); }
                        }
                    }
                    snapshots.Add(qss);
                }
                catch (Exception e)
                {
                    // The error is recorded, and the snapshot is not added.
                    AddException(e);
                }
            }
        }

        protected override void CommandComplete(SqlDataReader r)
        {
            using (_logX.InfoCall("QueryStoreAnalyzer.CommandComplete"))
            {
                CheckCancelled();
                InterpretQueryStore(r);
            }
        }
    }
}
