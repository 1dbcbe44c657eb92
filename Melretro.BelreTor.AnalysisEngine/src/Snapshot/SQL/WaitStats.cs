using System;
using System.Collections.Generic;
using System.Linq;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.SQL
{
    /// <summary>
    /// One wait type's wait and signal time, in milliseconds.
    /// </summary>
    internal class WaitInfo
    {
        public string Type { get; set; }

        public ulong Time { get; set; }

        public ulong SignalTime { get; set; }

        public override string ToString()
        {
            return string.Format("{0} {1} ms (signal {2} ms)", Type, Time, SignalTime);
        }
    }

    /// <summary>
    /// The server's wait statistics as of one time, or the difference between two such readings.
    /// </summary>
    internal class WaitStats
    {
        private readonly List<WaitInfo> _waits;

        public WaitStats(DateTime asOf, List<WaitInfo> waits)
        {
            AsOf = asOf;
            _waits = waits;
        }

        public DateTime AsOf { get; private set; }

        public IEnumerable<WaitInfo> Waits
        {
            get { return _waits; }
        }

        public ulong TotalWaitTime
        {
            get
            {
                ulong total = 0;
                _waits.ForEach(w => total += w.Time);
                return total;
            }
        }

        /// <summary>
        /// The count waits with the most wait time, most first.
        /// </summary>
        public IEnumerable<WaitInfo> Top(int count)
        {
            return _waits.OrderByDescending(w => w.Time).Take(count);
        }

        /// <summary>
        /// The wait of one of the types (or starting with one of them), with their times added up;
        /// null when none waited.
        /// </summary>
        public WaitInfo GetWaitInfo(string[] types, bool startsWith)
        {
            List<WaitInfo> found = _waits.FindAll(w => startsWith ? StartsWith(w.Type, types) : Compare(w.Type, types));
            if (found.Count == 0)
            {
                return null;
            }
            WaitInfo sum = new WaitInfo { Type = string.Join(", ", found.Select(w => w.Type)) };
            found.ForEach(w => { sum.Time += w.Time; sum.SignalTime += w.SignalTime; });
            return sum;
        }

        /// <summary>
        /// Whether the wait type is one of the types (without case).
        /// </summary>
        public static bool Compare(string type, string[] types)
        {
            return types.Any(t => string.Equals(type, t, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Whether the wait type starts with one of the prefixes (without case).
        /// </summary>
        public static bool StartsWith(string type, string[] prefixes)
        {
            return type != null && prefixes.Any(p => type.StartsWith(p, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// The wait statistics read during the collection, oldest first.
    /// </summary>
    internal class WaitStatsSnapshots : List<WaitStats>
    {
        /// <summary>
        /// What each wait type waited between the first and the newest reading: the newest
        /// reading's time less the first's (the newest reading's own time where the counters
        /// were cleared in between or the type is new), keeping the types that waited. With one
        /// reading, that reading; with none, nothing.
        /// </summary>
        public WaitStats GetDifference()
        {
            if (Count == 0)
            {
                return new WaitStats(DateTime.MinValue, new List<WaitInfo>());
            }
            WaitStats first = this[0], newest = this[Count - 1];
            Dictionary<string, WaitInfo> before = Count > 1 ? first.Waits.ToDictionary(w => w.Type) : new Dictionary<string, WaitInfo>();
            List<WaitInfo> waits = new List<WaitInfo>();
            foreach (WaitInfo w in newest.Waits)
            {
                WaitInfo old;
                bool cleared = !before.TryGetValue(w.Type, out old) || old.Time > w.Time || old.SignalTime > w.SignalTime;
                WaitInfo diff = cleared ? w : new WaitInfo { Type = w.Type, Time = w.Time - old.Time, SignalTime = w.SignalTime - old.SignalTime };
                if (diff.Time > 0)
                {
                    waits.Add(diff);
                }
            }
            return new WaitStats(newest.AsOf, waits);
        }
    }
}
