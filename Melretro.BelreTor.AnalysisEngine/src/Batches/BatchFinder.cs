using System;
using Melretro.BelreTor.AnalysisEngine.Properties;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;

namespace Melretro.BelreTor.AnalysisEngine.Batches
{
    /// <summary>
    /// Finds the text of an analysis batch for a server version. A batch may exist once per
    /// version, its name then ending in the year of the first version it is for (e.g.
    /// DBProperties2012); the newest one not above the server's version is taken, else the batch
    /// without a year, else none (null): the server's version has no such batch, and a collector
    /// given none runs nothing.
    /// </summary>
    public static class BatchFinder
    {
        public const string WMI_Namespace_CIMV2 = @"root\cimv2";

        public const string WMI_Namespace_MicrosoftVolumeEncryption = @"root\cimv2\Security\MicrosoftVolumeEncryption";

        /// <summary>
        /// A WMI property to read.
        /// </summary>
        public class WmiObjectNameType
        {
            public string Name { get; set; }
        }

        /// <summary>
        /// Name suffixes from newest to oldest, with the major version each stands for.
        /// </summary>
        private static readonly Tuple<string, int>[] VersionSuffixes =
        {
            Tuple.Create("2016", 13),
            Tuple.Create("2014", 12),
            Tuple.Create("2012", 11),
            Tuple.Create("2008", 10),
            Tuple.Create("2005", 9)
        };

        public static string GetBatch(string name, ServerVersion ver)
        {
            foreach (Tuple<string, int> suffix in VersionSuffixes)
            {
                string batch = suffix.Item2 <= ver.Major ? BatchResources.ResourceManager.GetString(name + suffix.Item1, BatchResources.Culture) : null;
                if (batch != null)
                {
                    return batch;
                }
            }
            return BatchResources.ResourceManager.GetString(name, BatchResources.Culture);
        }

        #region WMI through the server

        /// <summary>
        /// Reads the properties of every instance of a WMI class through the server (OLE
        /// Automation), one "Property: value" row each, every instance starting with an
        /// "ObjectInfoAsOf: time" row.
        /// </summary>
        public static string GetEnumWMI(ServerVersion ver, string wmiNamespace, string wmiClassName, string[] wmiProperties)
        {
            return GetWmiHeader(wmiNamespace, wmiClassName, wmiProperties, false) + GetBatch("EnumWMIProperties", ver) + GetBatch("EnumWMI", ver);
        }

        /// <summary>
        /// Reads the properties of a WMI class (a singleton when the name ends in "=@") through the
        /// server as Name/Value rows; appendMachineName keeps the instance named as the server's
        /// machine.
        /// </summary>
        public static string GetWMIObjProps(ServerVersion ver, string wmiClassName, string[] wmiProperties, bool appendMachineName)
        {
            return GetWmiHeader(WMI_Namespace_CIMV2, wmiClassName, wmiProperties, appendMachineName) + GetBatch("EnumWMIProperties", ver) + GetBatch("GetWMIObjProps", ver);
        }

        public static string GetWMIObjProps(ServerVersion ver, string wmiClassName, WmiObjectNameType[] wmiProperties, bool appendMachineName)
        {
            return GetWMIObjProps(ver, wmiClassName, Array.ConvertAll(wmiProperties, p => p.Name), appendMachineName);
        }

        /// <summary>
        /// Declares what the WMI batches read: the names are the code's own, quoted as N'' literals.
        /// </summary>
        private static string GetWmiHeader(string wmiNamespace, string wmiClassName, string[] wmiProperties, bool appendMachineName)
        {
            return string.Format(
                "DECLARE @wmiNamespace nvarchar(256), @wmiClass nvarchar(256), @wmiProperties nvarchar(4000), @appendMachineName bit;\r\n" +
                "SELECT @wmiNamespace = {0}, @wmiClass = {1}, @wmiProperties = {2}, @appendMachineName = {3};\r\n",
                Literal(wmiNamespace), Literal(wmiClassName), Literal(string.Join(",", wmiProperties)), appendMachineName ? 1 : 0);
        }

        private static string Literal(string text)
        {
            return "N'" + text.Replace("'", "''") + "'";
        }

        #endregion
    }
}
