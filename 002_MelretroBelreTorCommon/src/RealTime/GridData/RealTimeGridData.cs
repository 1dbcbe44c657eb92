using Melretro.BelreTor.Common.WMI;

namespace Melretro.BelreTor.Common.RealTime.GridData
{
    /// <summary>
    /// The sample clock of a real-time WMI row: the 100 ns timestamps of the last two samples and
    /// the clock's frequency, which the counter classes turn deltas into rates with.
    /// </summary>
    internal class RealTimeGridData
    {
        public WmiCounterUint64 Timestamp_Sys100NS { get; } = new WmiCounterUint64();
        public WmiCounterUint64 Frequency_Sys100NS { get; } = new WmiCounterUint64();

        public ulong GetFrequency_Sys100NS()
        {
            return Frequency_Sys100NS.Current;
        }
    }
}
