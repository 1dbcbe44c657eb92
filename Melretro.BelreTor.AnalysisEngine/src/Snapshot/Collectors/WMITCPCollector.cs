/*
 * Samples TCP performance counters through a named-values WMI base, by default from
 * Win32_PerfRawData_Tcpip_TCP, with v4 and v6 subclasses pointing at the per-protocol classes. For
 * each table the base delivers, the parent collector wraps it in a fresh console-log snapshot,
 * adds that to Snapshots and records a WMITCP sample. Those samples back SegmentsPersec and
 * SegmentsRetransmittedPerSec.
 */
using System.Data;
using Melretro.BelreTor.AnalysisEngine.Batches;
using Melretro.BelreTor.AnalysisEngine.Snapshot.WMI;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using BBS.TracerX;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    internal class WMITCPCollector : WmiNamedValuesCollectorBase
    {
        private WmiTCPSnapshot _snapshot;
        /// <summary>
        /// Read from the accumulated samples, so it reflects only tables that passed through this
        /// class's own AddSnapshot.
        /// </summary>
        public uint SegmentsPersec
        {
            get { return _snapshots.SegmentsPersec; }
        }

        public uint SegmentsRetransmittedPerSec
        {
            get { return _snapshots.SegmentsRetransmittedPerSec; }
        }
        private WMITCPSnapshots _snapshots = new WMITCPSnapshots();
        private string _className = string.Empty;
        public WMITCPCollector(ServerVersion ver, string classname, int interval, int max)
            : base(ver, classname + "=@", WMITCP.GetPropNames(), interval, max)
        {
            _className = classname;
            RetryOnError = false;
            _snapshot = new WmiTCPSnapshot(ServerName);

        }
        public WMITCPCollector(ServerVersion ver, int interval, int max)
            : this(ver, "Win32_PerfRawData_Tcpip_TCP", interval, max) { }

        public override string GetNonObfuscatedClassName()
        {
            return "WMITCPCollector";
        }

        protected override void AddSnapshot(DataTable dt)
        {
            // A new console-log snapshot for each table, so an earlier sample keeps its own.
            _snapshot = new WmiTCPSnapshot(ServerName);
            _snapshot.WmiTCP = dt;
            // Feeds the sample set behind the two rate properties.
            _snapshots.Add(new WMITCP(dt));
            Snapshots.Add(_snapshot);
            base.AddSnapshot(dt);
        }

        private static Logger _logX = Logger.GetLogger("WMITCPCollector");
    }

    internal class WMITCPv4Collector : WMITCPCollector
    {
        private WmiTCPv4Snapshot _snapshot;
        public WMITCPv4Collector(ServerVersion ver, int interval, int max)
            : base(ver, "Win32_PerfRawData_Tcpip_TCPv4", interval, max) 
        {
            // Replaced on every AddSnapshot, so this first instance is only held until the first
            // table arrives.
            _snapshot = new WmiTCPv4Snapshot(ServerName);
        }

        /// <summary>
        /// Unlike the parent, this override records no WMITCP sample and does not call up the
        /// chain. It only publishes the table under the v4 snapshot type.
        /// </summary>
        protected override void AddSnapshot(DataTable dt)
        {
            _snapshot = new WmiTCPv4Snapshot(ServerName);
            _snapshot.WmiTCP = dt;
            Snapshots.Add(_snapshot);
        }

    }

    internal class WMITCPv6Collector : WMITCPCollector
    {
        private WmiTCPv6Snapshot _snapshot;
        public WMITCPv6Collector(ServerVersion ver, int interval, int max)
            : base(ver, "Win32_PerfRawData_Tcpip_TCPv6", interval, max)
        {
            _snapshot = new WmiTCPv6Snapshot(ServerName);
        }

        /// <summary>
        /// Same as the v4 override, but for the v6 snapshot type.
        /// </summary>
        protected override void AddSnapshot(DataTable dt)
        {
            _snapshot = new WmiTCPv6Snapshot(ServerName);
            _snapshot.WmiTCP = dt;
            Snapshots.Add(_snapshot);
        }
    }
}
