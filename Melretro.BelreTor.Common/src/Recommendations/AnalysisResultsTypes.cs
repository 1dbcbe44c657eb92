using System;
using System.Collections.Generic;

namespace Melretro.BelreTor.Common.Recommendations
{
    /// <summary>
    /// Overall health of the analysed server, from the worst metric score.
    /// </summary>
    [Serializable]
    public enum ServerState
    {
        Good,
        Fair,
        Severe,
        Critical,
        NotApplicable,
        Undetermined
    }

    [Serializable]
    public enum ScheduledTaskType
    {
        Analysis
    }

    /// <summary>
    /// Estimated impact of a recommendation; a higher value is a greater impact.
    /// </summary>
    [Serializable]
    public enum ImpactFactor
    {
        Low = 1,
        Medium = 2,
        High = 3
    }

    /// <summary>
    /// Recommendation count, highest impact and highest priority of one category.
    /// </summary>
    [Serializable]
    public class CategoryInfo
    {
        public CategoryInfo(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public int RecommendationCount { get; set; }
        public int HighestEstimatedImpact { get; set; }
        public int HighestPriority { get; set; }
    }

    /// <summary>
    /// The small part of saved results that is read without loading the results themselves.
    /// </summary>
    [Serializable]
    public class AnalysisResultsHeader
    {
        public AnalysisResultsHeader(AnalysisResults results)
        {
            InstanceName = results.InstanceName;
            AnalysisCompleteTime = results.CompleteTime;
        }

        public string InstanceName { get; private set; }
        public DateTime AnalysisCompleteTime { get; private set; }
    }

    /// <summary>
    /// Outcome of running one recommendation's script, keyed by the recommendation's rank.
    /// </summary>
    [Serializable]
    public class RecommendationExecutionStatus
    {
        public RecommendationExecutionStatus(IRecommendation r)
        {
            RankID = r.RankID;
        }

        public int RankID { get; private set; }

        public bool OptimizationInProgress { get; set; }

        /// <summary>
        /// The fix ran (with or without an error).
        /// </summary>
        public bool OptimizationComplete { get; set; }

        /// <summary>
        /// The undo ran without an error.
        /// </summary>
        public bool OptimizationUndone { get; set; }

        public Exception OptimizationException { get; set; }

        public Exception UndoOptimizationException { get; set; }
    }

    /// <summary>
    /// A batch, with the program that sent it, that a recommendation concerns.
    /// </summary>
    [Serializable]
    public class AffectedBatch
    {
        public AffectedBatch(string name, string batch)
        {
            Name = name;
            Batch = batch;
        }

        public string Name { get; private set; }
        public string Batch { get; private set; }
    }

    [Serializable]
    public class AffectedBatches : List<AffectedBatch>
    {
    }
}
