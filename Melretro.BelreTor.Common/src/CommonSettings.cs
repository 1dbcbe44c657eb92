using System;
using System.IO;

namespace Melretro.BelreTor.Common
{
    /// <summary>
    /// Settings shared by the engine and the common library, with their defaults in code. The start
    /// (or a test) may change a value for the run.
    /// </summary>
    public class CommonSettings
    {
        private static readonly CommonSettings _default = new CommonSettings();

        public static CommonSettings Default
        {
            get { return _default; }
        }

        /// <summary>
        /// Folder that holds saved analysis results (*.sdr) and downloads.
        /// </summary>
        public string AnalysisResultsFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Melretro", "BelreTor", "Results");

        /// <summary>
        /// Saved results older than this many days are removed by grooming.
        /// </summary>
        public int AnalysisResultsHistoryLimitInDays { get; set; } = 90;

        /// <summary>
        /// Set by <see cref="FindCloudServer"/>: the last instance looked up is an Azure SQL server.
        /// </summary>
        public bool IsAzureServer { get; private set; }

        /// <summary>
        /// Set by <see cref="FindCloudServer"/>: the last instance looked up is an Amazon RDS server.
        /// </summary>
        public bool IsAmazonServer { get; private set; }

        /// <summary>
        /// Set by the snapshot collector from the server's version string.
        /// </summary>
        public bool IsLinux { get; set; }

        public string GetAnalysisResultsFolder()
        {
            return AnalysisResultsFolder;
        }

        public int GetAnalysisResultsHistoryLimitInDays()
        {
            return AnalysisResultsHistoryLimitInDays;
        }

        /// <summary>
        /// Tells Azure and Amazon servers from the host name of the instance
        /// (<c>[tcp:]host[\instance][,port]</c>).
        /// </summary>
        public void FindCloudServer(string instanceName)
        {
            IsAzureServer = IsAzureHost(instanceName);
            IsAmazonServer = IsAmazonHost(instanceName);
        }

        internal static bool IsAzureHost(string instanceName)
        {
            return HostName(instanceName).EndsWith(".database.windows.net", StringComparison.OrdinalIgnoreCase);
        }

        internal static bool IsAmazonHost(string instanceName)
        {
            return HostName(instanceName).EndsWith(".rds.amazonaws.com", StringComparison.OrdinalIgnoreCase);
        }

        private static string HostName(string instanceName)
        {
            string host = (instanceName ?? string.Empty).Trim();
            if (host.StartsWith("tcp:", StringComparison.OrdinalIgnoreCase))
            {
                host = host.Substring(4);
            }
            return host.Split(',', '\\')[0].Trim();
        }
    }
}
