/*
 * Reads the service tier of the current database. Column 0 is reduced to an EditionType by its
 * first letter and stored as ServiceObjective, and column 1 is parsed by enum name into Edition.
 * Each row overwrites the previous values, so with several rows the last one wins, and a snapshot
 * is added even when no row arrives.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using Melretro.BelreTor.AnalysisEngine.Batches;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;

namespace Melretro.BelreTor.AnalysisEngine.DBObject.Analyzers
{

    internal class AzureDatabaseServiceTierAnalyzer : BaseDBOAnalyzer
    {

        #region constructors

        public AzureDatabaseServiceTierAnalyzer(ServerVersion ver, SqlConnection conn, SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("AzureDatabaseServiceTier", ver), conn, ssnh)
        {

        }


        #endregion

        #region BaseDBOAnalyzer implementation

        private void InterpretAzureDatabaseServiceTierAnalyzer(SqlDataReader datareader)
        {
            using (LOG.DebugCall("InterpretAzureDatabaseServiceTierAnalyzer"))
            {
                try
                {
                    AzureDatabaseServiceTierSnapshot snapshot =
                        new AzureDatabaseServiceTierSnapshot(_ssnh.Info);

                    while (datareader.Read())
                    {
                        EditionType edition = GetEditionType(datareader.GetString(0));
                        snapshot.ServiceObjective = edition;
                        // Enum.Parse here is case-sensitive. Text that is neither an EditionType
                        // name nor a number throws ArgumentException, which the catch records, and
                        // the snapshot is then dropped.
                        snapshot.Edition = (EditionType)System.Enum.Parse(typeof(EditionType), datareader.GetString(1));
                        snapshot.DatabaseName = _ssnh.Info.DatabaseName;
                    }
                    snapshots.Add(snapshot);
                }
                catch (Exception e)
                {
                    AddException(e);
                }
            }
        }

        /// <summary>
        /// Matches on the first letter only, ignoring case: "S3" gives Standard and "p1" gives
        /// Premium. Null, empty text or any other first letter gives Basic.
        /// </summary>
        private EditionType GetEditionType(string v)
        {
            if (!string.IsNullOrEmpty(v))
            {
                if (v.ToLower().StartsWith("s"))
                {
                    return EditionType.Standard;
                }
                else if (v.ToLower().StartsWith("p"))
                {
                    return EditionType.Premium;
                }
                else
                {
                    return EditionType.Basic;
                }
            }
            return EditionType.Basic;
        }

        protected override void CommandComplete(SqlDataReader r)
        {

            CheckCancelled();
            InterpretAzureDatabaseServiceTierAnalyzer(r);
        }


        #endregion
    }
}
