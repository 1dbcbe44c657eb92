using System;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.WMI
{
    /// <summary>
    /// One sample of Win32_PerfRawData_PerfOS_Processor for one processor (or "_Total").
    /// </summary>
    internal class WMIPerfOSProcessor : WMIPerfRawData
    {
        public WMIPerfOSProcessor(WMIObjectProperties props) : base(props)
        {
            InterruptsPerSec = props.GetUInt64("InterruptsPersec");
            PercentInterruptTime = props.GetUInt64("PercentInterruptTime");
            PercentPrivilegedTime = props.GetUInt64("PercentPrivilegedTime");
            PercentProcessorTime = props.GetUInt64("PercentProcessorTime");
        }

        public ulong InterruptsPerSec { get; private set; }

        public ulong PercentInterruptTime { get; private set; }

        public ulong PercentPrivilegedTime { get; private set; }

        /// <summary>
        /// The raw counter counts idle time (it is shown inverted).
        /// </summary>
        public ulong PercentProcessorTime { get; private set; }

        internal static string[] GetPropNames()
        {
            return GetPropNames("InterruptsPersec", "PercentInterruptTime", "PercentPrivilegedTime", "PercentProcessorTime");
        }
    }

    internal class WMIPerfOSProcessorSnapshots : WMIPerfRawDataSnapshots<WMIPerfOSProcessor>
    {
        /// <summary>
        /// Percent of the time the processor was busy; 0 until time has passed between two samples.
        /// </summary>
        public int AvgCpu
        {
            get { return HasInterval ? (int)Math.Round((1 - Fraction(p => p.PercentProcessorTime)) * 100) : 0; }
        }

        public int AvgPrivilegedTime
        {
            get { return (int)Math.Round(Fraction(p => p.PercentPrivilegedTime) * 100); }
        }

        public double AvgPercentInterruptTime
        {
            get { return Fraction(p => p.PercentInterruptTime) * 100; }
        }

        public uint AvgInterruptsPerSec
        {
            get { return (uint)Math.Round(Rate(p => p.InterruptsPerSec)); }
        }
    }
}
