using Melretro.BelreTor.Common.WMI;

namespace Melretro.BelreTor.Common.RealTime.GridData
{
    /// <summary>
    /// A network interface of the server's machine (Win32_PerfRawData_Tcpip_NetworkInterface):
    /// bytes received, sent and in all per second between two samples, and its bandwidth in bits
    /// per second.
    /// </summary>
    internal class RealTimeNetworkInterface : RealTimeGridData
    {
        public RealTimeNetworkInterface()
        {
            AddCounter("BytesReceivedPersec", new WmiPerfCounterBulkCount());
            AddCounter("BytesSentPersec", new WmiPerfCounterBulkCount());
            AddCounter("BytesTotalPersec", new WmiPerfCounterBulkCount());
            AddCounter("CurrentBandwidth", new WmiCounterUint64());
        }

        public ulong BytesReceivedPersec { get { return GetCounter<WmiPerfCounterBulkCount>("BytesReceivedPersec").GetValue(this); } }
        public ulong BytesSentPersec { get { return GetCounter<WmiPerfCounterBulkCount>("BytesSentPersec").GetValue(this); } }
        public ulong BytesTotalPersec { get { return GetCounter<WmiPerfCounterBulkCount>("BytesTotalPersec").GetValue(this); } }
        public ulong CurrentBandwidth { get { return GetCounter<WmiCounterUint64>("CurrentBandwidth").Current; } }

        public override string GetWmiClassName()
        {
            return "Win32_PerfRawData_Tcpip_NetworkInterface";
        }

        /// <summary>
        /// The rates are differences between two samples.
        /// </summary>
        public override bool MultipleSamplesNeeded()
        {
            return true;
        }
    }
}
