/*
 * Collects name/value security settings for the connection's current database from the
 * "DBSecurity" batch. Every result set the batch returns is walked, and each row with a non-null
 * first column becomes a (Name, Value) row in the snapshot. CommandComplete checks for
 * cancellation and then hands over the reader.
 */
using System;
using System.Data.SqlClient;
using BBS.TracerX;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.BelreTor.AnalysisEngine.Batches;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;

namespace Melretro.BelreTor.AnalysisEngine.DBObject.Analyzers
{
    internal class DBSecurityAnalyzer : BaseDBOAnalyzer
    {

        public DBSecurityAnalyzer(ServerVersion ver, SqlConnection conn, SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("DBSecurity", ver), conn, ssnh)
        {
        }

        /// <summary>
        /// Interprets the database security.
        /// </summary>
        /// <param name="datareader">The datareader.</param>
        private void InterpretDBSecurity(SqlDataReader datareader)
        {
            using (LOG.DebugCall("InterpretDBSecurity"))
            {
                try
                {
                    // Setup snapshot
                    DBSecuritySnapshot snapshot = new DBSecuritySnapshot(_ssnh.Info, _conn.Database);
                    // The columns are added before any rows, so the positional Rows.Add below
                    // fills Name and then Value.
                    snapshot.DBSecurity.Columns.Add("Name", typeof(string));
                    snapshot.DBSecurity.Columns.Add("Value", typeof(bool));

                    // The do/while reads the first result set before NextResult is tried, and then
                    // reads each further set the same way.
                    do
                    {
                        while (datareader.Read())
                        {
                            // Rows with a NULL name are skipped. The value column goes straight to
                            // Convert.ToBoolean, so a NULL there throws and ends in the catch
                            // below.
                            if (!datareader.IsDBNull(0) && datareader[0] != null)
                            {
                                snapshot.DBSecurity.Rows.Add(
                                    datareader.GetString(0),
                                    Convert.ToBoolean(datareader["value"])
                                    );
                            }
                        }
                    } while (datareader.NextResult());
                    
                    // Save snapshot
                    snapshots.Add(snapshot);
                }
                catch(Exception ex)
                {
                    // A failure in any result set drops the whole snapshot, including rows read
                    // from earlier sets.
                    AddException(ex);
                }
            }
        }

        protected override void CommandComplete(SqlDataReader r)
        {
            CheckCancelled();
            InterpretDBSecurity(r);
        }
    }

}
