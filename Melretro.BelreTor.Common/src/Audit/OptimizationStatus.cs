namespace Melretro.BelreTor.Common.Audit
{
    /// <summary>
    /// What an optimization run reports to its status handler.
    /// </summary>
    public enum OptimizationStatus
    {
        OptimizationBeginStep,
        OptimizationEndStep,
        OptimizationFinish,
        OptimizationCancel,
        OptimizationError
    }

    /// <summary>
    /// What an analysis run reports to its status handler.
    /// </summary>
    public enum AnalysisStatus
    {
    }
}
