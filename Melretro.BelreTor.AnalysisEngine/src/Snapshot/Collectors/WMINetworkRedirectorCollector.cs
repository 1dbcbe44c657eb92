/*
 * Collects raw redirector performance counters through the named-values base and keeps every
 * parsed sample in a WMINetworkRedirectorSnapshots list, which NetworkErrorsPerSec reads from.
 * Each collected table also becomes a new snapshot that is appended to Snapshots before the base
 * class records it.
 */
using System.Data;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.BelreTor.AnalysisEngine.Snapshot.WMI;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    internal class WMINetworkRedirectorCollector : WmiNamedValuesCollectorBase
    {
        private WMINetworkRedirectorSnapshots _snapshots = new WMINetworkRedirectorSnapshots();

        public uint NetworkErrorsPerSec
        {
            get { return _snapshots.NetworkErrorsPerSec; }
        }

        private WmiNetworkRedirectorSnapshot _snapshot;

        /// <summary>
        /// The "=@" suffix on the class name is removed when the WQL is built, so the query reads
        /// from the plain class.
        /// </summary>
        public WMINetworkRedirectorCollector(ServerVersion ver, int interval, int max)
            : base(ver, "Win32_PerfRawData_PerfNet_Redirector=@", WMINetworkRedirector.GetPropNames(), interval, max)
        {
            RetryOnError = false;
            _snapshot = new WmiNetworkRedirectorSnapshot(ServerName);
        }

        public override string GetNonObfuscatedClassName()
        {
            return "WMINetworkRedirectorCollector";
        }

        protected override void AddSnapshot(DataTable dt)
        {
            _snapshots.Add(new WMINetworkRedirector(dt));
            _snapshot = new WmiNetworkRedirectorSnapshot(ServerName);
            _snapshot.WmiNetworkRedirector = dt;
            Snapshots.Add(_snapshot);
            base.AddSnapshot(dt);
        }
    }
}
