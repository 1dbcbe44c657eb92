using System;
using System.Data;
using System.Linq;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.WMI
{
    /// <summary>
    /// One sample of Win32_PerfRawData_PerfOS_System.
    /// </summary>
    internal class WMIPerfOSSystem : WMIPerfRawData
    {
        public WMIPerfOSSystem(DataTable dt) : this(new WMIObjectProperties(dt)) { }

        private WMIPerfOSSystem(WMIObjectProperties props) : base(props)
        {
            ProcessorQueueLength = props.GetUInt32("ProcessorQueueLength");
            ContextSwitchesPersec = props.GetUInt64("ContextSwitchesPersec");
        }

        /// <summary>
        /// Threads waiting for a processor when the sample was taken.
        /// </summary>
        public uint ProcessorQueueLength { get; private set; }

        public ulong ContextSwitchesPersec { get; private set; }

        internal static string[] GetPropNames()
        {
            return GetPropNames("ProcessorQueueLength", "ContextSwitchesPersec");
        }
    }

    internal class WMIPerfOSSystemSnapshots : WMIPerfRawDataSnapshots<WMIPerfOSSystem>
    {
        /// <summary>
        /// The mean of the sampled queue lengths.
        /// </summary>
        public double AvgProcessorQueueLength
        {
            get { return Count > 0 ? this.Average(s => (double)s.ProcessorQueueLength) : 0; }
        }

        public uint ContextSwitchesPerSec
        {
            get { return (uint)Math.Round(Rate(s => s.ContextSwitchesPersec)); }
        }
    }
}
