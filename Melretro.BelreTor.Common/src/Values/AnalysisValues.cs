using System;

namespace Melretro.BelreTor.Common.Values
{
    /// <summary>
    /// What an analysis ran and the server metrics it measured.
    /// </summary>
    [Serializable]
    public class AnalysisValues
    {
        public bool AdHocBatchAnalysis { get; set; }
        public string TargetCategory { get; set; }
        public bool RanDBObjectAnalysis { get; set; }
        public bool RanSnapshotAnalysis { get; set; }
        public bool RanWorkloadAnalysis { get; set; }
        public SnapshotMetrics SnapshotMetrics { get; set; }
    }

    /// <summary>
    /// Summary metrics of a snapshot collection, scored into the server state.
    /// </summary>
    [Serializable]
    public class SnapshotMetrics
    {
        public double ProcessorUsagePercent;
        /// <summary>
        /// The busiest processor's usage.
        /// </summary>
        public double ProcessorUsagePercentHigh;
        public double RetransmitPercent;
        public double AverageDiskQueueLength;
        /// <summary>
        /// The busiest disk's queue length, and its name.
        /// </summary>
        public double AverageDiskQueueLengthHigh;
        public string AverageDiskQueueLengthHighName;
        public ulong PageLifeExpectancy;
        public int BlockingProcessCount;
        public ulong LongestBlockingTimeInSeconds;
        public ulong LongestRunningTransactionInSeconds;
    }
}
