using System;

namespace Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.State
{
    /// <summary>
    /// The phase an analysis is in.
    /// </summary>
    public enum AnalysisStateType
    {
        InProcess,
        Running,
        RecommendationAnalysisRunning
    }

    /// <summary>
    /// Where an analysis stands: its phase, the last message and the step reached of the steps it
    /// has. Listeners hear of every change.
    /// </summary>
    public class AnalysisState
    {
        public AnalysisStateType StateType { get; private set; }

        public string Message { get; private set; }

        public int Step { get; private set; }

        public int TotalSteps { get; private set; }

        public event Action<AnalysisState> Changed;

        /// <summary>
        /// A null message keeps the last one.
        /// </summary>
        public void Update(AnalysisStateType type, string message, int step, int totalSteps)
        {
            StateType = type;
            Message = message ?? Message;
            Step = step;
            TotalSteps = totalSteps;
            Action<AnalysisState> changed = Changed;
            if (changed != null)
            {
                changed(this);
            }
        }
    }
}
