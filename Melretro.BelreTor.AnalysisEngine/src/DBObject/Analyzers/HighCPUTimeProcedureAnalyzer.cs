/*
 * Lists the procedures returned by the "HighCPUTimeProcedure" batch in a
 * HighCPUTimeProcedureSnapshot holding database and procedure names. The first result set supplies
 * the server edition. The procedure rows in the second set are read only when that edition
 * contains "enterprise", ignoring case. The snapshot is added to the inherited snapshots list
 * either way. An exception while reading goes to AddException and no snapshot is stored.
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
    internal class HighCPUTimeProcedureAnalyzer : BaseDBOAnalyzer
    {
        // The percent above which the execution was considered to be CPU-bound rather than IO-bound
        private const int workerToCPUTimePercentLimit = 75;
        private ServerVersion ver = null;
        private HighCPUTimeProcedureAnalyzer() : base()
        {
        }
        /// <summary>
        /// The batch is chosen by name and server version; ver is also kept on the instance.
        /// </summary>
        public HighCPUTimeProcedureAnalyzer(ServerVersion ver, SqlConnection conn, Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers.SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("HighCPUTimeProcedure", ver), conn, ssnh)
        {
            this.ver = ver;
        }

        private void InterpretHighCPUTimeProcedures(SqlDataReader datareader)
        {

            using (Logger.CallEnder fname = LOG.DebugCall("InterpretHighCPUTimeProcedure"))
            {
                try
                {
                    HighCPUTimeProcedureSnapshot highCPUTimeProcedureSnapshot = new HighCPUTimeProcedureSnapshot(_ssnh.Info);
                    // Two string columns, filled by position in Rows.Add below.
                    highCPUTimeProcedureSnapshot.HighCPUTimeProcedureInfo.Columns.Add("dbname", typeof(string));
                    highCPUTimeProcedureSnapshot.HighCPUTimeProcedureInfo.Columns.Add("ProcedureName", typeof(string));
                    // Without a row, or with a NULL value, Edition keeps the value set by the
                    // snapshot constructor.
                    if (datareader.Read())
                    {
                        if (!datareader.IsDBNull(0))
                        {
                            highCPUTimeProcedureSnapshot.Edition = datareader.GetString(0);
                        }
                    }
                    // Lowercasing makes "Enterprise Evaluation Edition" match, while "Web Edition"
                    // skips the procedure rows.
                    if (highCPUTimeProcedureSnapshot.Edition.ToLower().Contains("enterprise"))
                    {
                        // Moves past the edition result set to the procedure rows.
                        datareader.NextResult();

                            while (datareader.Read())
                            {
                                highCPUTimeProcedureSnapshot.HighCPUTimeProcedureInfo.Rows.Add(DataHelper.ToString(datareader, "dbname"),
                                   DataHelper.ToString(datareader, "ProcedureName"));
                            }
                    }

                        // Runs after the edition check, so a non-Enterprise server still gets a
                        // snapshot with an empty table.
                        snapshots.Add(highCPUTimeProcedureSnapshot);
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
            // Cancellation is checked before interpreting.
            CheckCancelled();
            InterpretHighCPUTimeProcedures(r);
        }
    }
}
