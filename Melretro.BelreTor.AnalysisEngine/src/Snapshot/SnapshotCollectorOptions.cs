using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.State;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot
{
    /// <summary>
    /// Which collectors a real-time collection runs; Full is the whole analysis set.
    /// </summary>
    public enum RealTimeRequest
    {
        Full,
        ServerPropertiesWaitStats,
        WorkingAnalyze,
        ServerProperties,
        LongRunningJobs
    }

    /// <summary>
    /// What a snapshot collection is given: the server, the window it samples over, and the
    /// collectors it runs.
    /// </summary>
    public class SnapshotCollectorOptions : BaseOptions
    {
        public SnapshotCollectorOptions(AnalysisState state) : base(state) { }

        /// <summary>
        /// Length of the collection window.
        /// </summary>
        public double TotalMinutes { get; set; }

        /// <summary>
        /// Runs every collector of the set once, without a window.
        /// </summary>
        public bool IsRealTime { get; set; }

        public RealTimeRequest RealTime { get; set; }
    }
}
