using System;

namespace Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Metrics
{
    /// <summary>
    /// One wait type's totals as the server reported them (milliseconds since the counters were
    /// last cleared).
    /// </summary>
    [Serializable]
    public class WaitInfo
    {
        public string Type { get; set; }

        public ulong Time { get; set; }

        public ulong SignalTime { get; set; }
    }
}
