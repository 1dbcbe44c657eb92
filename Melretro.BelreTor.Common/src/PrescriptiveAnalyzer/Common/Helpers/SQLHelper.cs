using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using BBS.TracerX;
using Melretro.BelreTor.Common;
using Melretro.BelreTor.Common.Configuration;

namespace Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers
{
    /// <summary>
    /// Opens and checks connections and asks the server about itself.
    /// </summary>
    public static class SQLHelper
    {
        private static Logger _logX = Logger.GetLogger("SQLHelper");

        #region connections

        /// <summary>
        /// An open connection to the instance and database the info names.
        /// </summary>
        public static SqlConnection GetConnection(SqlConnectionInfo info)
        {
            using (_logX.DebugCall("GetConnection"))
            {
                SqlConnection conn = new SqlConnection(info.ConnectionString);
                try
                {
                    conn.Open();
                }
                catch (Exception ex)
                {
                    conn.Dispose();
                    ExceptionLogger.Log(_logX, string.Format("GetConnection({0}) Exception:", info.InstanceName), ex);
                    throw;
                }
                return conn;
            }
        }

        /// <summary>
        /// Opens the connection again when it is closed or broken (e.g. after a severe error).
        /// </summary>
        public static void CheckConnection(SqlConnection conn)
        {
            if (conn.State == ConnectionState.Open)
            {
                return;
            }
            _logX.InfoFormat("Connection is {0}; reopening", conn.State);
            if (conn.State != ConnectionState.Closed)
            {
                conn.Close();
            }
            conn.Open();
        }

        #endregion

        #region server information

        /// <summary>
        /// Writes the server's version to the log; a failure is logged only.
        /// </summary>
        public static void LogInstanceVersion(SqlConnection conn)
        {
            try
            {
                _logX.InfoFormat("Instance {0} version {1}: {2}", conn.DataSource, conn.ServerVersion, GetSqlVersionString(conn));
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(_logX, "LogInstanceVersion Exception:", ex);
            }
        }

        /// <summary>
        /// @@VERSION: the full version text, which also names the operating system.
        /// </summary>
        public static string GetSqlVersionString(SqlConnection conn)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT @@VERSION", conn))
            {
                return Convert.ToString(cmd.ExecuteScalar());
            }
        }

        public static string GetMachineName(SqlConnection conn)
        {
            return GetServerProperty(conn, "MachineName");
        }

        public static string GetComputerNamePhysicalNetBIOS(SqlConnection conn)
        {
            return GetServerProperty(conn, "ComputerNamePhysicalNetBIOS");
        }

        /// <summary>
        /// Whether the 'Ole Automation Procedures' option is on (in use) on the server.
        /// </summary>
        public static bool IsOleEnabled(SqlConnection conn)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT CONVERT(int, value_in_use) FROM sys.configurations WHERE name = @name", conn))
            {
                cmd.Parameters.Add(new SqlParameter("@name", SqlDbType.NVarChar, 35) { Value = "Ole Automation Procedures" });
                object value = cmd.ExecuteScalar();
                return !DataHelper.IsNull(value) && Convert.ToInt32(value) == 1;
            }
        }

        private static string GetServerProperty(SqlConnection conn, string property)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT CONVERT(nvarchar(128), SERVERPROPERTY(@property))", conn))
            {
                cmd.Parameters.Add(new SqlParameter("@property", SqlDbType.NVarChar, 128) { Value = property });
                object value = cmd.ExecuteScalar();
                return DataHelper.IsNull(value) ? null : (string)value;
            }
        }

        #endregion

        #region scripts

        /// <summary>
        /// Splits a script into batches at each line that holds only the separator (e.g. GO, any
        /// case). Batches with nothing but white space are left out.
        /// </summary>
        public static List<StringBuilder> SqlParser(string script, string separator)
        {
            List<StringBuilder> batches = new List<StringBuilder>();
            StringBuilder batch = new StringBuilder();
            using (StringReader reader = new StringReader(script ?? string.Empty))
            {
                for (string line = reader.ReadLine(); ; line = reader.ReadLine())
                {
                    if (line == null || string.Equals(line.Trim(), separator, StringComparison.OrdinalIgnoreCase))
                    {
                        if (batch.ToString().Trim().Length > 0)
                        {
                            batches.Add(batch);
                        }
                        if (line == null)
                        {
                            return batches;
                        }
                        batch = new StringBuilder();
                    }
                    else
                    {
                        batch.AppendLine(line);
                    }
                }
            }
        }

        #endregion
    }
}
