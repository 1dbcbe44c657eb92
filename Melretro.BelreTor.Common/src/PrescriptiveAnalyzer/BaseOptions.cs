using System;
using System.Collections.Generic;
using Melretro.BelreTor.Common.Configuration;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.State;

namespace Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer
{
    /// <summary>
    /// What every analysis of a server is given: the server to reach, the databases to leave
    /// alone, and the state it reports its progress to.
    /// </summary>
    public class BaseOptions
    {
        public BaseOptions(AnalysisState state)
        {
            State = state;
        }

        public AnalysisState State { get; private set; }

        public SqlConnectionInfo ConnectionInfo { get; set; }

        /// <summary>
        /// Databases no analysis may touch (compared without case).
        /// </summary>
        public List<string> BlockedDatabases { get; } = new List<string>();

        public bool IsDatabaseBlocked(string database)
        {
            return BlockedDatabases.Exists(db => string.Equals(db, database, StringComparison.OrdinalIgnoreCase));
        }

        public void UpdateState(AnalysisStateType type, string message, int step, int totalSteps)
        {
            State.Update(type, message, step, totalSteps);
        }

        public void UpdateState(AnalysisStateType type, int step, int totalSteps)
        {
            UpdateState(type, null, step, totalSteps);
        }

        /// <summary>
        /// Reports that the phase ended early, at the step it had reached.
        /// </summary>
        public void CancelState(AnalysisStateType type, string message)
        {
            UpdateState(type, message, State.Step, State.TotalSteps);
        }
    }
}
