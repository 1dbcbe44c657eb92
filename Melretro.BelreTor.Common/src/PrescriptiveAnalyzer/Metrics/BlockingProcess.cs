namespace Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Metrics
{
    /// <summary>
    /// A session that blocks others.
    /// </summary>
    public class BlockingProcess
    {
        /// <summary>
        /// The longest time, in milliseconds, a session it blocks has waited.
        /// </summary>
        public long BlockedWait { get; set; }
    }
}
