using System;
using System.Data.SqlClient;
using BBS.TracerX;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.BelreTor.AnalysisEngine.Batches;

namespace Melretro.BelreTor.AnalysisEngine.DBObject
{
    /// <summary>
    /// What the database object rules know of the server as a whole.
    /// </summary>
    internal interface IServerOverview
    {
        /// <summary>
        /// When the server last started (server time).
        /// </summary>
        DateTime StartupDate { get; }
    }

    /// <summary>
    /// Reads the server overview once, on the given open connection, when created.
    /// </summary>
    internal class ServerOverview : IServerOverview
    {
        private static Logger _logX = Logger.GetLogger("ServerOverview");

        public ServerOverview(SqlConnection conn, ServerVersion ver)
            : this(conn, BatchFinder.GetBatch("ServerOverview", ver))
        {
        }

        protected ServerOverview(SqlConnection conn, string batch)
        {
            using (_logX.DebugCall("ServerOverview"))
            {
                using (SqlCommand cmd = new SqlCommand(batch, conn))
                {
                    cmd.CommandTimeout = BatchConstants.DefaultCommandTimeout;
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            StartupDate = reader.ToDateTime("sqlserver_start_time");
                        }
                    }
                }
            }
        }

        public DateTime StartupDate { get; private set; }
    }

    /// <summary>
    /// The server overview of an Azure SQL Database server.
    /// </summary>
    internal class ServerOverviewAzure : ServerOverview
    {
        public ServerOverviewAzure(SqlConnection conn, ServerVersion ver)
            : base(conn, BatchFinder.GetBatch("ServerOverviewAzure", ver))
        {
        }
    }
}
