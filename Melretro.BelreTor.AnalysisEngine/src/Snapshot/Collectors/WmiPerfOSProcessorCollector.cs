/*
 * Collects per-processor raw counters, including the "_Total" instance, into one accumulating
 * snapshot table and into per-name reading series. The averaging getters read those series:
 * interrupt and privileged figures come from "_Total" only. CPU averages can come from one name,
 * from a bitmask of numbered processors, or as a maximum over all series. Every getter returns 0
 * when nothing matches, and GetProcessorCount returns 1.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.BelreTor.AnalysisEngine.Snapshot.WMI;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    internal class WMIPerfOSProcessorCollector : EnumWMICollectorBase
    {
        private WmiPerfOSProcessorSnapshot _snapshot;

        /// <summary>
        /// Keyed by instance Name, so "_Total" lives alongside the numbered processors.
        /// </summary>
        Dictionary<string, WMIPerfOSProcessorSnapshots> _procs = new Dictionary<string, WMIPerfOSProcessorSnapshots>();
        public WMIPerfOSProcessorCollector(ServerVersion ver, int interval, int max) :
            base(ver, "Win32_PerfRawData_PerfOS_Processor",
                WMIPerfOSProcessor.GetPropNames(), interval, max)
        {
            _snapshot = new WmiPerfOSProcessorSnapshot(base.ServerName);
        }

        public override string GetNonObfuscatedClassName()
        {
            return "WMIPerfOSProcessorCollector";
        }
        protected override void AddSnapshot(List<WMIObjectProperties> wmiObjects)
        {
            WMIPerfOSProcessor c = null;
            WMIPerfOSProcessorSnapshots s = null;
            // Begins at the current row count because the table is shared across calls and rows
            // are only appended.
            int index = _snapshot.WmiPerfOSProcessor.Rows.Count;
            foreach (WMIObjectProperties prop in wmiObjects)
            {
                c = new WMIPerfOSProcessor(prop);
                DataRow r = _snapshot.WmiPerfOSProcessor.NewRow();
                _snapshot.WmiPerfOSProcessor.Rows.Add(r);
                _snapshot.WmiPerfOSProcessor.Rows[index]["Name"] = c.Name;
                _snapshot.WmiPerfOSProcessor.Rows[index]["Frequency_Sys100NS"] = c.Frequency_Sys100NS;
                _snapshot.WmiPerfOSProcessor.Rows[index]["InterruptsPerSec"] = c.InterruptsPerSec;
                _snapshot.WmiPerfOSProcessor.Rows[index]["PercentInterruptTime"] = c.PercentInterruptTime;
                _snapshot.WmiPerfOSProcessor.Rows[index]["PercentPrivilegedTime"] = c.PercentPrivilegedTime;
                _snapshot.WmiPerfOSProcessor.Rows[index]["PercentProcessorTime"] = c.PercentProcessorTime;
                _snapshot.WmiPerfOSProcessor.Rows[index]["Timestamp_Sys100NS"] = c.Timestamp_Sys100NS;
                ++index;
                if (!_procs.TryGetValue(c.Name, out s))
                {
                    _procs.Add (c.Name, s = new WMIPerfOSProcessorSnapshots());
                }
                s.Add(c);
            }
            base.AddSnapshot(wmiObjects);
            Snapshots.Add(_snapshot);
        }

 
        public int GetAvgPrivilegedTime()
        {
            WMIPerfOSProcessorSnapshots sn = GetSnapshot ("_Total");
            if (sn != null)
            {
                return sn.AvgPrivilegedTime;
            }
            return 0;
        }

        public double GetAvgPercentInterruptTime()
        {
            WMIPerfOSProcessorSnapshots sn = GetSnapshot("_Total");
            if (sn != null)
            {
                return sn.AvgPercentInterruptTime;
            }
            return 0;
        }
        public uint GetAvgInterruptsPerSec()
        {
            WMIPerfOSProcessorSnapshots sn = GetSnapshot("_Total");
            if (sn != null)
            {
                return sn.AvgInterruptsPerSec;
            }
            return 0;
        }

        /// <summary>
        /// Takes the maximum AvgCpu over every series, "_Total" included. With series averaging 20,
        /// 85 and 40 it returns 85.
        /// </summary>
        public int GetAvgCpuHigh()
        {
            int percent = 0;
            foreach (WMIPerfOSProcessorSnapshots sn in _procs.Values)
            {
                if (sn != null)
                {
                    percent = Math.Max (sn.AvgCpu, percent);
                }
            }
            return percent;
        }

        /// <summary>
        /// A zero mask means the "_Total" average. Otherwise it averages processors whose name
        /// parses as an integer n with bit n set, using integer division. With mask 0b101 and
        /// processors "0"=40 and "2"=61, it returns (40+61)/2 = 50.
        /// </summary>
        public int GetAvgCpu(ulong mask)
        {
            if (0 == mask)
            {
                return GetAvgCpu("_Total");
            }
            int total = 0;
            int n = 0;
            int cnt = 0;
            foreach (KeyValuePair<string, WMIPerfOSProcessorSnapshots> pair in _procs)
            {
                // The "_Total" entry is skipped with a case-insensitive comparison.
                if (0 != string.Compare(pair.Key, "_Total", true))
                {
                    try
                    {
                        // A name that does not convert to an integer throws, and the empty catch
                        // drops that entry from the average.
                        n = Convert.ToInt32(pair.Value.Name);
                        if (0 != (mask & (((ulong)1) << n)))
                        {
                            total += pair.Value.AvgCpu;
                            ++cnt;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            if (cnt > 0)
            {
                return total / cnt;
            }
            return 0;
        } 
        public int GetAvgCpu(string cpu)
        {
            WMIPerfOSProcessorSnapshots sn = GetSnapshot(cpu);
            if (sn != null)
            {
                return sn.AvgCpu;
            }
            return 0;
        }

        /// <summary>
        /// Returns null for an unknown name, which every caller checks before reading.
        /// </summary>
        internal WMIPerfOSProcessorSnapshots GetSnapshot(string name)
        {
            WMIPerfOSProcessorSnapshots snaps;
            if (_procs.TryGetValue(name, out snaps))
            {
                return snaps;
            }
            return null;
        }

        /// <summary>
        /// Counts series other than "_Total". A zero mask counts all of them, and otherwise only
        /// those whose numeric name has its bit set; for example, mask 0x3 over processors 0 to 3
        /// gives 2. A count of zero becomes 1, so callers never get zero.
        /// </summary>
        internal int GetProcessorCount(ulong mask)
        {
            int count = 0;
            int n = 0;
            foreach (KeyValuePair<string, WMIPerfOSProcessorSnapshots> pair in _procs)
            {
                if (0 != string.Compare(pair.Key, "_Total", true))
                {
                    if (0 == mask)
                    {
                        ++count;
                    }
                    else
                    {
                        try
                        {
                            n = Convert.ToInt32(pair.Value.Name);
                            if (0 != (mask & (((ulong)1) << n)))
                            {
                                ++count;
                            }
                        }
                        catch {}
                    }
                }
            }
            if (count > 0)
            {
                return count;
            }
            return 1;
        }
    }
}
