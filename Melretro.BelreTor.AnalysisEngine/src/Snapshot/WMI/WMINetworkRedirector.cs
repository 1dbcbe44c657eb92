/*
 * Reads one redirector sample's raw network-error counter and turns the samples into errors per
 * second between the first and the newest.
 */
using System;
using System.Data;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.WMI
{
    /// <summary>
    /// One sample of Win32_PerfRawData_PerfNet_Redirector.
    /// </summary>
    internal class WMINetworkRedirector : WMIPerfRawData
    {
        public WMINetworkRedirector(DataTable dt) : this(new WMIObjectProperties(dt)) { }

        private WMINetworkRedirector(WMIObjectProperties props) : base(props)
        {
            // A raw running count, not yet per second.
            NetworkErrorsPersec = props.GetUInt64("NetworkErrorsPersec");
        }

        public ulong NetworkErrorsPersec { get; private set; }

        internal static string[] GetPropNames()
        {
            // The base helper puts Name and the clock properties before this counter.
            return GetPropNames("NetworkErrorsPersec");
        }
    }

    internal class WMINetworkRedirectorSnapshots : WMIPerfRawDataSnapshots<WMINetworkRedirector>
    {
        public uint NetworkErrorsPerSec
        {
            // The counter's change divided by the seconds between the first and newest sample,
            // then rounded; 0 until two samples span time.
            get { return (uint)Math.Round(Rate(r => r.NetworkErrorsPersec)); }
        }
    }
}
