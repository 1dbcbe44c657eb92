using System;
using System.Collections.Generic;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.WMI
{
    /// <summary>
    /// A Windows service (Win32_Service).
    /// </summary>
    internal class WMIService
    {
        public WMIService(WMIObjectProperties props)
        {
            Name = props.GetString("Name");
            ProcessId = props.GetUInt32("ProcessId");
            State = props.GetString("State");
        }

        public string Name { get; private set; }

        public uint ProcessId { get; private set; }

        /// <summary>
        /// E.g. Running or Stopped.
        /// </summary>
        public string State { get; private set; }

        internal static string[] GetPropNames()
        {
            return new[] { "Name", "ProcessId", "State" };
        }

        public override string ToString()
        {
            return string.Format("Service {0} ({1}) {2}", Name, ProcessId, State);
        }
    }

    /// <summary>
    /// The samples of one service.
    /// </summary>
    internal class WMIServiceSnapshots : List<WMIService>
    {
        public string Name
        {
            get { return Count > 0 ? this[0].Name : string.Empty; }
        }

        /// <summary>
        /// The newest sample finds it running.
        /// </summary>
        public bool IsRunning
        {
            get { return Count > 0 && string.Equals(this[Count - 1].State, "Running", StringComparison.OrdinalIgnoreCase); }
        }
    }
}
