/*
 * Describes one memory module by its capacity in bytes and its caption, read from one WMI object.
 */
namespace Melretro.BelreTor.AnalysisEngine.Snapshot.WMI
{
    /// <summary>
    /// A memory module of the machine (Win32_PhysicalMemory).
    /// </summary>
    internal class WMIPhysicalMemory
    {
        public WMIPhysicalMemory(WMIObjectProperties props)
        {
            // 0 when Capacity was not read or is not a number, so a module can show 0 bytes.
            Capacity = props.GetUInt64("Capacity");
            Caption = props.GetString("Caption");
        }

        /// <summary>
        /// Bytes.
        /// </summary>
        public ulong Capacity { get; private set; }

        public string Caption { get; private set; }

        internal static string[] GetPropNames()
        {
            // The same two names the constructor reads.
            return new[] { "Capacity", "Caption" };
        }

        public override string ToString()
        {
            return string.Format("{0}: {1} bytes", Caption, Capacity);
        }
    }
}
