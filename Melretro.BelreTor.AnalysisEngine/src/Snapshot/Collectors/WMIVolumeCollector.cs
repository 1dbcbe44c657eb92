/*
 * Collects Win32_Volume objects and keeps the latest WMIVolume for each name in a lookup keyed by
 * lower-cased name. It also records name, block size and file system per volume in one console-log
 * table that grows across batches. GetVolume reads that lookup and tolerates a trailing-backslash
 * difference in the name it is asked for. If processing a batch fails, the failure is logged, and
 * the snapshot is still published and the base still called.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Melretro.BelreTor.AnalysisEngine.Batches;
using Melretro.BelreTor.AnalysisEngine.Snapshot.WMI;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using BBS.TracerX;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    internal class WMIVolumeCollector : EnumWMICollectorBase
    {
        public override string GetNonObfuscatedClassName()
        {
            return "WMIVolumeCollector";
        }

        private static Logger _logX = Logger.GetLogger("WMIVolumeCollector");
        private WmiVolumeSnapshot _snapshot;
        /// <summary>
        /// Keys are lower-cased volume names. A later batch replaces an earlier entry with the same
        /// name.
        /// </summary>
        private Dictionary<string, WMIVolume> _volumes = new Dictionary<string, WMIVolume>();
        public WMIVolumeCollector(ServerVersion ver, int interval, int max)
            : base(ver, "Win32_Volume", WMIVolume.GetPropNames(), interval, max)
        {
            RetryOnError = false;
            _snapshot = new WmiVolumeSnapshot(ServerName);
        }

        public WMIVolume GetVolume(string name)
        {
            WMIVolume vol = null;
            // Lower-cased first so lookups ignore case. A null name throws here.
            string key = name.ToLower();

            // Falls back to the other form of the name: "C:\" is retried as "c:" and "C:" as
            // "c:\". TrimEnd strips every trailing backslash, not just one. Returns null when
            // neither form is stored.
            if (!_volumes.TryGetValue(key, out vol))
            {
                if (key.EndsWith(@"\"))
                {
                    _volumes.TryGetValue(key.TrimEnd(new char[] { '\\' }), out vol);
                }
                else
                {
                    _volumes.TryGetValue(key + @"\", out vol);
                }
            }

            return vol;
        }

        protected override void AddSnapshot(List<WMIObjectProperties> wmiObjects)
        {
            try
            {
                int i = _snapshot.WmiVolume.Rows.Count;
                WMIVolume vol;
                string key;

                foreach (WMIObjectProperties wop in wmiObjects)
                {
                    vol = new WMIVolume(wop);
                    // A volume with no name is only logged. It gets no row and is not stored, so
                    // GetVolume cannot find it.
                    if (!string.IsNullOrEmpty(vol.Name))
                    {
                        key = vol.Name.ToLower();

                        //Code to add the WMIObjectProperties values to the WmiVolumeSnapshot for console log operations
                        DataRow rw = _snapshot.WmiVolume.NewRow();
                        _snapshot.WmiVolume.Rows.Add(rw);
                        _snapshot.WmiVolume.Rows[i]["Name"] = vol.Name;
                        _snapshot.WmiVolume.Rows[i]["BlockSize"] = vol.BlockSize;
                        _snapshot.WmiVolume.Rows[i]["FileSystem"] = vol.FileSystem;
                        ++i;

                        if (_volumes.ContainsKey(key))
                        {
                            _volumes.Remove(key);
                        }
                        _volumes.Add(key, vol);
                    }

                    else
                    {
                        _logX.Info("WMIVolume object returned volume with blank name");
                    }
                }
            }
            catch (Exception e)
            {
                _logX.Error(e);                
            }

            // Reached even after an exception, so a batch that failed midway still publishes the
            // rows added before the failure.
            Snapshots.Add(_snapshot);
            base.AddSnapshot(wmiObjects);
        }

        
    }
}
