namespace Melretro.BelreTor.AnalysisEngine.Snapshot.WMI
{
    /// <summary>
    /// A network card of the machine (Win32_PerfRawData_Tcpip_NetworkInterface).
    /// </summary>
    internal class WMINetworkInterface
    {
        public WMINetworkInterface(WMIObjectProperties props)
        {
            Name = props.GetString("Name");
            CurrentBandwidth = props.GetUInt64("CurrentBandwidth");
        }

        public string Name { get; private set; }

        /// <summary>
        /// Bits per second; 0 for a card that is not connected.
        /// </summary>
        public ulong CurrentBandwidth { get; private set; }

        internal static string[] GetPropNames()
        {
            return new[] { "Name", "CurrentBandwidth" };
        }
    }
}
