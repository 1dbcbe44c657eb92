/*
 * Describes one running process from one WMI object by its name, command line, priority, id,
 * working set and thread count, and gives a one-line text of it.
 */
namespace Melretro.BelreTor.AnalysisEngine.Snapshot.WMI
{
    /// <summary>
    /// A process running on the machine (Win32_Process).
    /// </summary>
    internal class WMIProcess
    {
        public WMIProcess(WMIObjectProperties props)
        {
            // Missing strings come back empty, and numbers that were not read or are not numeric
            // come back 0, so a ProcessId of 0 can mean it was not read.
            Name = props.GetString("Name");
            CommandLine = props.GetString("CommandLine");
            // GetUInt32 caps a value above uint.MaxValue at that maximum instead of wrapping it.
            Priority = props.GetUInt32("Priority");
            ProcessId = props.GetUInt32("ProcessId");
            WorkingSetSize = props.GetUInt64("WorkingSetSize");
            ThreadCount = props.GetUInt32("ThreadCount");
        }

        public string Name { get; private set; }

        public string CommandLine { get; private set; }

        public uint Priority { get; private set; }

        public uint ProcessId { get; private set; }

        /// <summary>
        /// Bytes.
        /// </summary>
        public ulong WorkingSetSize { get; private set; }

        public uint ThreadCount { get; private set; }

        internal static string[] GetPropNames()
        {
            // The same six names the constructor reads.
            return new[] { "Name", "CommandLine", "Priority", "ProcessId", "WorkingSetSize", "ThreadCount" };
        }

        public override string ToString()
        {
            // The working set is printed as raw bytes.
            return string.Format("{0} ({1}) working set {2}, {3} threads", Name, ProcessId, WorkingSetSize, ThreadCount);
        }
    }
}
