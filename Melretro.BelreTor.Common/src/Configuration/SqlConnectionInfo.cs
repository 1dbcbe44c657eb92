using System;
using System.Data.SqlClient;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;

namespace Melretro.BelreTor.Common.Configuration
{
    /// <summary>
    /// How to reach one SQL Server instance: instance, database and SQL login.
    /// </summary>
    [Serializable]
    public class SqlConnectionInfo
    {
        #region members

        private string _connectionString;

        #endregion

        #region properties

        /// <summary>
        /// <c>host[\instance][,port]</c>.
        /// </summary>
        public string InstanceName { get; set; }

        /// <summary>
        /// Database to connect to; empty for the login's default database.
        /// </summary>
        public string DatabaseName { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public bool MultipleActiveResultSets { get; set; }

        /// <summary>
        /// Amazon credentials for RDS-hosted servers.
        /// </summary>
        public string AccessKey { get; set; }

        public string SecretKey { get; set; }

        /// <summary>
        /// When false, WMI data is read through the SQL connection.
        /// </summary>
        public bool UseRemoteWmi { get; set; }

        public WmiConnectionInfo WmiConnectionInfo { get; set; }

        public bool IsAzure
        {
            get { return CommonSettings.IsAzureHost(InstanceName); }
        }

        public bool IsAmazon
        {
            get { return CommonSettings.IsAmazonHost(InstanceName); }
        }

        /// <summary>
        /// Built from the parts above when first read, and again after it is set empty.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                if (string.IsNullOrEmpty(_connectionString))
                {
                    SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder
                    {
                        DataSource = InstanceName ?? string.Empty,
                        UserID = UserName ?? string.Empty,
                        Password = Password ?? string.Empty,
                        MultipleActiveResultSets = MultipleActiveResultSets,
                        Encrypt = false
                    };
                    if (!string.IsNullOrEmpty(DatabaseName))
                    {
                        builder.InitialCatalog = DatabaseName;
                    }
                    _connectionString = builder.ConnectionString;
                }
                return _connectionString;
            }
            set { _connectionString = value; }
        }

        #endregion

        #region methods

        /// <summary>
        /// The version the server reported when the connection logged in.
        /// </summary>
        public ServerVersion GetProductVersion(SqlConnection conn)
        {
            return new ServerVersion(conn.ServerVersion);
        }

        #endregion
    }
}
