/*
 * Collects Win32_EncryptableVolume instances from the volume-encryption WMI namespace and groups
 * them by drive letter, so callers can list the drives seen and fetch a volume's recorded state.
 * Each collection appends one row per volume, holding its drive letter and protection status, to a
 * single snapshot table created in the constructor. That same snapshot object is then added to
 * Snapshots before the objects are passed on to the base class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.BelreTor.AnalysisEngine.Batches;
using Melretro.BelreTor.AnalysisEngine.Snapshot.WMI;
using Melretro.BelreTor.Common;
using BBS.TracerX;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    internal class WMIEncryptableVolumeCollector : EnumWMICollectorBase
    {
        /// <summary>
        /// Maps each drive letter to every volume reading taken for it, in collection order.
        /// </summary>
        private Dictionary<string, WMIEncryptableVolumeSnapshots> _volumes =
            new Dictionary<string, WMIEncryptableVolumeSnapshots>();

        public string[] DriveLetters
        {
            get
            {
                return _volumes.Keys.ToArray();
            }
        }

        private WmiEncryptableVolumeSnapshot _snapshot;

        public WMIEncryptableVolumeCollector(ServerVersion ver, int interval, int max)
            : base(ver, BatchFinder.WMI_Namespace_MicrosoftVolumeEncryption, "Win32_EncryptableVolume",
                   WMIEncryptableVolume.GetPropNames(), interval, max)
        {
            RetryOnError = false;
            _snapshot = new WmiEncryptableVolumeSnapshot(ServerName);
        }

        public override string GetNonObfuscatedClassName()
        {
            return "WMIEncryptableVolumeCollector";
        }

        protected override void AddSnapshot(List<WMIObjectProperties> wmiObjects)
        {
            WMIEncryptableVolume volume = null;
            WMIEncryptableVolumeSnapshots sList = null;
            // Starting at the existing row count makes Rows[i] the row just added; with 3 rows
            // from earlier collections, the first volume here fills row 3.
            int i = _snapshot.WmiEncryptableVolume.Rows.Count;
            foreach (WMIObjectProperties wop in wmiObjects)
            {
                volume = new WMIEncryptableVolume(wop);
                // A drive letter seen for the first time gets a new list; later readings for it
                // are added to the existing list.
                if (!_volumes.TryGetValue(volume.DriveLetter, out sList))
                {
                    _volumes.Add(volume.DriveLetter, sList = new WMIEncryptableVolumeSnapshots());
                }
                sList.Add(volume);
                _logX.DebugFormat("Encrypted  drive:{0}  status:{1}", volume.DriveLetter, volume.ProtectionStatus);
                DataRow dr = _snapshot.WmiEncryptableVolume.NewRow();
                _snapshot.WmiEncryptableVolume.Rows.Add(dr);
                _snapshot.WmiEncryptableVolume.Rows[i]["DriveLetter"] = volume.DriveLetter;
                _snapshot.WmiEncryptableVolume.Rows[i]["ProtectionStatus"] = volume.ProtectionStatus;
                i++;
            }
            Snapshots.Add(_snapshot);
            base.AddSnapshot(wmiObjects);
        }

        internal WMIEncryptableVolume GetVolume(string driveLetter)
        {
            WMIEncryptableVolumeSnapshots volList = null;
            if (!_volumes.TryGetValue(driveLetter, out volList))
            {
                return null;
            }
            // Returns the first reading stored for the letter, not the latest; it returns null
            // when the letter is unknown or its list is empty.
            if (volList == null) return null;
            if (volList.Count <= 0) return null;
            return volList[0];
        }

        private static Logger _logX = Logger.GetLogger("WMIEncryptableVolumeCollector");
        
    }
}
