using System;

namespace Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common
{
    /// <summary>
    /// A SQL Server version as SqlConnection.ServerVersion gives it (<c>major.minor.build</c>, e.g. 13.00.5026).
    /// </summary>
    [Serializable]
    public class ServerVersion
    {
        public ServerVersion(string version)
        {
            Version = version;
            Major = System.Version.Parse(version).Major;
        }

        public string Version { get; private set; }

        /// <summary>
        /// 9 = 2005, 10 = 2008, 11 = 2012, 12 = 2014, 13 = 2016, ...
        /// </summary>
        public int Major { get; private set; }

        public override string ToString()
        {
            return Version;
        }
    }
}
