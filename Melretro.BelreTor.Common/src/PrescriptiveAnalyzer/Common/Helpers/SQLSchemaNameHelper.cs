using System.Data;
using System.Data.SqlClient;
using BBS.TracerX;
using Melretro.BelreTor.Common.Configuration;

namespace Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers
{
    /// <summary>
    /// Finds the schema of an object by its id, on a connection of its own to the server and
    /// database its connection info names at the time.
    /// </summary>
    public class SQLSchemaNameHelper
    {
        private static Logger _logX = Logger.GetLogger("SQLSchemaNameHelper");

        public SQLSchemaNameHelper(SqlConnectionInfo info)
        {
            Info = info;
        }

        /// <summary>
        /// The live connection info: whoever re-points it at another database re-points this helper.
        /// </summary>
        public SqlConnectionInfo Info { get; private set; }

        /// <summary>
        /// The schema name of the object in the database; empty when the server knows no such object.
        /// </summary>
        public string GetSchemaName(long objectId, string databaseName)
        {
            using (_logX.DebugCall("GetSchemaName"))
            {
                using (SqlConnection conn = SQLHelper.GetConnection(Info))
                using (SqlCommand cmd = new SqlCommand("SELECT OBJECT_SCHEMA_NAME(@objectid, DB_ID(@dbname))", conn))
                {
                    cmd.Parameters.Add(new SqlParameter("@objectid", SqlDbType.Int) { Value = objectId });
                    cmd.Parameters.Add(new SqlParameter("@dbname", SqlDbType.NVarChar, 128) { Value = databaseName });
                    object value = cmd.ExecuteScalar();
                    return DataHelper.IsNull(value) ? string.Empty : (string)value;
                }
            }
        }
    }
}
