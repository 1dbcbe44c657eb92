/*
 * Copies each row of the version-specific "SQLModuleOptions" batch into a SQLModuleOptionsSnapshot
 * table. Each row lists the database, schema, object name, object type and module SQL, plus the
 * uses_ansi_nulls and uses_quoted_identifier flags. CommandComplete checks for cancellation and
 * passes the reader to InterpretSQLModuleOptions, which reads a single result set and adds the
 * snapshot once all rows are in. Exceptions are recorded through AddException and leave no
 * snapshot.
 */
using BBS.TracerX;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.BelreTor.AnalysisEngine.Batches;
using System;
using System.Data.SqlClient;

namespace Melretro.BelreTor.AnalysisEngine.DBObject.Analyzers
{
    class SQLModuleOptionsAnalyzer : BaseDBOAnalyzer
    {
        static Logger _logX = Logger.GetLogger("SQLModuleOptionsAnalyzer");

        internal SQLModuleOptionsAnalyzer(
            ServerVersion ver, SqlConnection conn, SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("SQLModuleOptions", ver), conn, ssnh) { }

        /// <summary>
        /// Overriding LOG sends this class's debug traces, including the InterpretSQLModuleOptions
        /// call, to the logger named "SQLModuleOptionsAnalyzer".
        /// </summary>
        protected override Logger LOG
        {
            get { return _logX; }
        }

        private void InterpretSQLModuleOptions(SqlDataReader datareader)
        {
            SQLModuleOptionsSnapshot smo;
            using (LOG.DebugCall("InterpretSQLModuleOptions"))
            {
                try
                {
                    smo = new SQLModuleOptionsSnapshot(_ssnh.Info);

                    // The seven columns are created here in the exact order Rows.Add supplies
                    // values below. Changing one list without the other puts values in the wrong
                    // columns or makes the add fail.
                    smo.SQLModuleOptions.Columns.Add("DatabaseName", typeof(string));
                    smo.SQLModuleOptions.Columns.Add("Schema", typeof(string));
                    smo.SQLModuleOptions.Columns.Add("ObjectName", typeof(string));
                    smo.SQLModuleOptions.Columns.Add("ObjectType", typeof(string));
                    smo.SQLModuleOptions.Columns.Add("SQL", typeof(string));
                    smo.SQLModuleOptions.Columns.Add("uses_ansi_nulls", typeof(bool));
                    smo.SQLModuleOptions.Columns.Add("uses_quoted_identifier", typeof(bool));
                    while (datareader.Read())
                    {
                        // The schema comes from _ssnh, looked up by ObjectID in the connection's
                        // current database, rather than from a column of the row.
                        smo.SQLModuleOptions.Rows.Add(
                            DataHelper.ToString(datareader, "DatabaseName"),
                            _ssnh.GetSchemaName(DataHelper.ToLong(datareader, "ObjectID"), _conn.Database),
                            DataHelper.ToString(datareader, "ObjectName"),
                            DataHelper.ToString(datareader, "ObjectType"),
                            DataHelper.ToString(datareader, "SQL"),
                            DataHelper.ToBoolean(datareader, "uses_ansi_nulls"),
                            DataHelper.ToBoolean(datareader, "uses_quoted_identifier"));
                    }
                    snapshots.Add(smo);
                }
                catch (Exception e)
                {
                    AddException(e);
                }
            }
        }

        protected override void CommandComplete(SqlDataReader r)
        {
            // Cancellation is checked before any row is read.
            CheckCancelled();
            InterpretSQLModuleOptions(r);
        }
    }
}
