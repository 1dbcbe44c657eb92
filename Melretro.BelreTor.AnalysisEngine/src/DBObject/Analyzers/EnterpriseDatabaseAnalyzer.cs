/*
 * Counts the rows in the second result set of the "EnterpriseDatabase" batch, but only when the
 * server edition text contains "enterprise". The first result set supplies the edition in its
 * first column. On a match, the row count and the helper's database name go into an
 * EnterpriseDatabaseSnapshot, which is added to the inherited snapshots list. Otherwise nothing is
 * added, and any reading error goes to AddException.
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
    internal class EnterpriseDatabaseAnalyzer : BaseDBOAnalyzer
    {

        public EnterpriseDatabaseAnalyzer(ServerVersion ver, SqlConnection conn, Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers.SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("EnterpriseDatabase", ver), conn, ssnh)
        {

        }

        private void InterpretEnterpriseDatabaseAnalyzer(SqlDataReader datareader)
        {

            using (Logger.CallEnder fname = LOG.DebugCall("InterpretEnterpriseDatabaseAnalyzer"))
            {
                try
                {
                    // Starts empty so that a missing row or a NULL edition leaves a string that
                    // never contains "enterprise", and no snapshot is produced.
                    string serverEdition = string.Empty;
                    if (datareader.Read())
                    {
                        if (!datareader.IsDBNull(0))
                        {
                            serverEdition = datareader.GetString(0);
                        }
                    }

                    // Lowercasing makes the match case-insensitive. "Enterprise Edition"
                    // lowercases to a string containing "enterprise", while "Standard Edition"
                    // does not and skips the rest.
                    if (serverEdition.ToLower().Contains("enterprise"))
                    {
                        // If the batch returns no second result set, nothing is added to
                        // snapshots.
                        if (datareader.NextResult())
                        {
                            EnterpriseDatabaseSnapshot enterpriseDatabaseSnapshot = new EnterpriseDatabaseSnapshot(_ssnh.Info);
                            int rowCount = 0;
                            // Only the number of rows is kept, never their values. Zero rows still
                            // yields a snapshot with EnterpriseDatabaseRowCount 0.
                            while (datareader.Read())
                            {
                                rowCount++;
                            }
                            enterpriseDatabaseSnapshot.DatabaseName = this._ssnh.Info.DatabaseName;
                            enterpriseDatabaseSnapshot.EnterpriseDatabaseRowCount = rowCount;
                            snapshots.Add(enterpriseDatabaseSnapshot);
                        }
                    }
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
            CheckCancelled();
            InterpretEnterpriseDatabaseAnalyzer(r);
        }
    }
}
