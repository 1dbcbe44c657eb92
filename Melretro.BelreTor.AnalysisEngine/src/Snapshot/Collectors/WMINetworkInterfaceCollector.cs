/*
 * Turns each WMI read of the network card counters into rows of one snapshot table and into a
 * by-name map of the newest reading per card. AddSnapshot receives the objects of one read. The
 * bandwidth properties then answer from that map, so they reflect only each card's last sample.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.BelreTor.AnalysisEngine.Snapshot.WMI;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    /// <summary>
    /// Reads the machine's network cards (Win32_PerfRawData_Tcpip_NetworkInterface); a card with
    /// a bandwidth is connected, and counts as active.
    /// </summary>
    internal class WMINetworkInterfaceCollector : EnumWMICollectorBase
    {
        /// <summary>
        /// One snapshot instance is created here and added to Snapshots on every read, so its table
        /// holds the rows of all reads.
        /// </summary>
        private WmiNetworkInterfaceSnapshot _snapshot;

        /// <summary>
        /// The newest sample of each card, by name.
        /// </summary>
        private Dictionary<string, WMINetworkInterface> _cards = new Dictionary<string, WMINetworkInterface>();

        public WMINetworkInterfaceCollector(ServerVersion ver, int interval, int max)
            : base(ver, "Win32_PerfRawData_Tcpip_NetworkInterface", WMINetworkInterface.GetPropNames(), interval, max)
        {
            _snapshot = new WmiNetworkInterfaceSnapshot(ServerName);
        }

        public int ActiveNetworkCards
        {
            // A card with bandwidth 0 is treated as disconnected and is not counted.
            get { return _cards.Values.Count(c => c.CurrentBandwidth > 0); }
        }

        /// <summary>
        /// Bits per second, over the active cards.
        /// </summary>
        public ulong TotalNetworkBandwidth
        {
            get
            {
                ulong total = 0;
                // All cards are summed; a card with zero bandwidth adds nothing, so the total
                // equals that of the active cards.
                foreach (WMINetworkInterface card in _cards.Values)
                {
                    total += card.CurrentBandwidth;
                }
                return total;
            }
        }

        public override string GetNonObfuscatedClassName()
        {
            return "WMINetworkInterfaceCollector";
        }

        protected override void AddSnapshot(List<WMIObjectProperties> wmiObjects)
        {
            foreach (WMIObjectProperties wop in wmiObjects)
            {
                WMINetworkInterface card = new WMINetworkInterface(wop);
                // The indexer, unlike Add, replaces an earlier sample of the same name instead of
                // throwing.
                _cards[card.Name] = card;
                DataRow row = _snapshot.WmiNetworkInterface.NewRow();
                row["Name"] = card.Name;
                row["CurrentBandwidth"] = card.CurrentBandwidth;
                _snapshot.WmiNetworkInterface.Rows.Add(row);
            }
            Snapshots.Add(_snapshot);
            base.AddSnapshot(wmiObjects);
        }
    }
}
