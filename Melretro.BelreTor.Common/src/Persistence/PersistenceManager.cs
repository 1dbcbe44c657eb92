using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using BBS.TracerX;
using Melretro.BelreTor.Common.Helpers;
using Melretro.BelreTor.Common.Recommendations;

namespace Melretro.BelreTor.Common.Persistence
{
    /// <summary>
    /// Holds the user state (flags, optimization outcomes) of each analysis results. The state of
    /// saved results is kept in a state file beside the results file, with its name and the .sds
    /// extension: read when the state is first asked for, written at each change.
    /// </summary>
    internal static class PersistenceManager
    {
        private static readonly Logger _logX = Logger.GetLogger("PersistenceManager");

        private static readonly ConditionalWeakTable<AnalysisResults, AnalysisResultsState> _states = new ConditionalWeakTable<AnalysisResults, AnalysisResultsState>();

        public static AnalysisResultsState GetState(AnalysisResults results)
        {
            return _states.GetValue(results, r => Read(GetStateFile(r)));
        }

        /// <summary>
        /// Null for results never saved.
        /// </summary>
        private static string GetStateFile(AnalysisResults results)
        {
            return results.FilePath == null ? null : Path.ChangeExtension(results.FilePath, ".sds");
        }

        /// <summary>
        /// A state file that cannot be read leaves the results with no state.
        /// </summary>
        private static AnalysisResultsState Read(string file)
        {
            AnalysisResultsState state = null;
            if (file != null && File.Exists(file))
            {
                try
                {
                    state = (AnalysisResultsState)ApplicationHelper.Deserialize(File.ReadAllBytes(file), true);
                }
                catch (Exception ex)
                {
                    ExceptionLogger.Log(_logX, string.Format("PersistenceManager.Read({0}) Exception:", file), ex);
                }
            }
            state = state ?? new AnalysisResultsState();
            state.StateFile = file;
            return state;
        }

        internal static void Write(AnalysisResultsState state)
        {
            if (state.StateFile != null)
            {
                File.WriteAllBytes(state.StateFile, ApplicationHelper.Serialize(state, true));
            }
        }
    }

    /// <summary>
    /// Flags and optimization outcomes of the recommendations of one analysis results, by rank.
    /// </summary>
    [Serializable]
    internal class AnalysisResultsState
    {
        private readonly HashSet<int> _flagged = new HashSet<int>();
        private readonly Dictionary<int, RecommendationExecutionStatus> _statuses = new Dictionary<int, RecommendationExecutionStatus>();

        [NonSerialized]
        private string _file;

        internal string StateFile
        {
            get { return _file; }
            set { _file = value; }
        }

        public bool IsFlagged(IRecommendation r)
        {
            return _flagged.Contains(r.RankID);
        }

        public void SetFlagged(IRecommendation r, bool v)
        {
            if (v) _flagged.Add(r.RankID); else _flagged.Remove(r.RankID);
            PersistenceManager.Write(this);
        }

        public void UpdateOptimizationState(IRecommendation r, RecommendationExecutionStatus res)
        {
            _statuses[r.RankID] = res;
            PersistenceManager.Write(this);
        }

        public RecommendationExecutionStatus GetExecutionStatus(IRecommendation r)
        {
            RecommendationExecutionStatus res;
            return _statuses.TryGetValue(r.RankID, out res) ? res : new RecommendationExecutionStatus(r);
        }
    }
}
