/*
 * Collects the Win32_ComputerSystem class through the named-values base, with the query limited to
 * the server's own machine name, and exposes the domain role and domain-controller flags from the
 * most recent collection. Each collected name/value table is parsed into a WMIComputerSystem that
 * backs these properties. The same table is also wrapped in a fresh snapshot, which is appended to
 * Snapshots before the base class records it.
 */
using System.Data;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.BelreTor.AnalysisEngine.Snapshot.WMI;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    internal class WMIComputerSystemCollector : WmiNamedValuesCollectorBase
    {
        private WMIComputerSystem _cs = null;

        /// <summary>
        /// Reads 0 before the first collection; after that, it returns the role parsed from the
        /// latest table.
        /// </summary>
        public uint DomainRole
        {
            get
            {
                if (_cs != null)
                {
                    return _cs.DomainRole;
                }
                return 0;
            }
        }

        /// <summary>
        /// Both domain-controller flags read false until a collection has been parsed.
        /// </summary>
        public bool IsBackupDomainController
        {
            get
            {
                return (_cs != null) && _cs.IsBackupDomainController;
            }
        }

        public bool IsPrimaryDomainController
        {
            get
            {
                return (_cs != null) && _cs.IsPrimaryDomainController;
            }
        }

        private WmiComputerSystemSnapshot _snapshot;

        public WMIComputerSystemCollector(ServerVersion ver, int interval, int max)
            : base(ver, "Win32_ComputerSystem", WMIComputerSystem.GetPropNames(),true, interval, max)
        {
            _snapshot = new WmiComputerSystemSnapshot(ServerName);
        }

        public override string GetNonObfuscatedClassName()
        {
            return "WMIComputerSystemCollector";
        }

        protected override void AddSnapshot(DataTable dt)
        {
            // The properties reflect only the latest collection; each collection gets a snapshot
            // of its own table.
            _cs = new WMIComputerSystem(dt);
            _snapshot = new WmiComputerSystemSnapshot(ServerName);
            _snapshot.WmiComputerSystem = dt;
            Snapshots.Add(_snapshot);
            base.AddSnapshot(dt);
        }
    }
}
