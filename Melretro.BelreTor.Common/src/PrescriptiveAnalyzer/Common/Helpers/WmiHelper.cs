using System.Management;
using Melretro.BelreTor.Common.Configuration;

namespace Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers
{
    /// <summary>
    /// Reaches WMI on the server's machine directly (remote WMI), for collectors that do not go
    /// through the SQL connection.
    /// </summary>
    public static class WmiHelper
    {
        public const string WMI_Namespace_CIMV2 = @"root\cimv2";

        public static ManagementScope GetManagementScope(string wmiNamespace, WmiConnectionInfo info)
        {
            return new ManagementScope(string.Format(@"\\{0}\{1}", info.MachineName, wmiNamespace));
        }
    }
}
