namespace Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.WorkLoad.Stats
{
    /// <summary>
    /// The statistics of one traced workload event, kept with the plan that ran it.
    /// </summary>
    public class TraceEventStats
    {
    }
}
