using System;
using System.Collections.Generic;
using Melretro.BelreTor.Common.Recommendations;
using Melretro.BelreTor.Common.ShowPlan;

namespace Melretro.BelreTor.AnalysisEngine.RealTime.ExecutionPlanAnalyzers
{
    /// <summary>
    /// An analyzer of the execution plans seen in real time: cleared before each plan, it analyzes the
    /// plan and then gives the recommendations and exceptions that came of it.
    /// </summary>
    internal interface IRealTimeAnalyzePlan
    {
        void Analyze(string batch, string xmlPlan, ShowPlanXML plan);

        void Clear();

        IEnumerable<IRecommendation> GetRecommendations();

        IEnumerable<Exception> GetExceptions();
    }
}
