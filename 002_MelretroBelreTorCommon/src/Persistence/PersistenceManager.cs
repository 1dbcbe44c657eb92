using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Melretro.BelreTor.Common.Recommendations;

namespace Melretro.BelreTor.Common.Persistence
{
    /// <summary>
    /// Holds the user state (flags, optimization outcomes) of each loaded analysis results.
    /// </summary>
    internal static class PersistenceManager
    {
        private static readonly ConditionalWeakTable<AnalysisResults, AnalysisResultsState> _states = new ConditionalWeakTable<AnalysisResults, AnalysisResultsState>();

        public static AnalysisResultsState GetState(AnalysisResults results)
        {
            return _states.GetValue(results, r => new AnalysisResultsState());
        }
    }

    /// <summary>
    /// Flags and optimization outcomes of the recommendations of one analysis results, by rank.
    /// </summary>
    internal class AnalysisResultsState
    {
        private readonly HashSet<int> _flagged = new HashSet<int>();
        private readonly Dictionary<int, RecommendationExecutionStatus> _statuses = new Dictionary<int, RecommendationExecutionStatus>();

        public bool IsFlagged(IRecommendation r)
        {
            return _flagged.Contains(r.RankID);
        }

        public void SetFlagged(IRecommendation r, bool v)
        {
            if (v) _flagged.Add(r.RankID); else _flagged.Remove(r.RankID);
        }

        public void UpdateOptimizationState(IRecommendation r, RecommendationExecutionStatus res)
        {
            _statuses[r.RankID] = res;
        }

        public RecommendationExecutionStatus GetExecutionStatus(IRecommendation r)
        {
            RecommendationExecutionStatus res;
            return _statuses.TryGetValue(r.RankID, out res) ? res : new RecommendationExecutionStatus(r);
        }
    }
}
