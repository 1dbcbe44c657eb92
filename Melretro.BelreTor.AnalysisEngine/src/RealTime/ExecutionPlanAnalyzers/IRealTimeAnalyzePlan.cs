using Melretro.BelreTor.Common.ShowPlan;

namespace Melretro.BelreTor.AnalysisEngine.RealTime.ExecutionPlanAnalyzers
{
    /// <summary>
    /// An analyzer of the execution plans seen in real time, handed each batch with its plan.
    /// </summary>
    internal interface IRealTimeAnalyzePlan
    {
        void Analyze(string batch, string xmlPlan, ShowPlanXML plan);
    }
}
