/*
 * Describes one processor socket by its name, its top clock speed and its count of logical
 * processors, read from one WMI object.
 */
namespace Melretro.BelreTor.AnalysisEngine.Snapshot.WMI
{
    /// <summary>
    /// A processor (socket) of the machine (Win32_Processor).
    /// </summary>
    internal class WMIProcessor
    {
        public WMIProcessor(WMIObjectProperties props)
        {
            Name = props.GetString("Name");
            // A value that was not read is 0, and one above uint.MaxValue is capped at that
            // maximum.
            MaxClockSpeed = props.GetUInt32("MaxClockSpeed");
            NumberOfLogicalProcessors = props.GetUInt32("NumberOfLogicalProcessors");
        }

        public string Name { get; private set; }

        /// <summary>
        /// MHz.
        /// </summary>
        public uint MaxClockSpeed { get; private set; }

        public uint NumberOfLogicalProcessors { get; private set; }

        internal static string[] GetPropNames()
        {
            // The same three names the constructor reads.
            return new[] { "Name", "MaxClockSpeed", "NumberOfLogicalProcessors" };
        }
    }
}
