using System.Collections.Generic;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.WMI
{
    /// <summary>
    /// A page file of the machine (Win32_PageFileUsage).
    /// </summary>
    internal class WMIPageFile
    {
        public WMIPageFile(WMIObjectProperties props)
        {
            Name = props.GetString("Name");
        }

        /// <summary>
        /// The page file's path, e.g. C:\pagefile.sys.
        /// </summary>
        public string Name { get; private set; }

        internal static string[] GetPropNames()
        {
            return new[] { "Name" };
        }
    }

    internal class WMIPageFileSnapshots : List<WMIPageFile> { }
}
