/*
 * Flags the longest open transaction when the transaction collector ran and that transaction has
 * been open for over an hour.
 */
using Melretro.BelreTor.Common.Recommendations;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Analyzers
{
    /// <summary>
    /// Looks at open transactions: one open for more than an hour.
    /// </summary>
    internal class TransactionAnalyzer : SnapshotAnalyzerBase
    {
        public TransactionAnalyzer() : base("Transactions") { }

        protected override void Analyze(SnapshotCommonRecommendations common, SnapshotCollector sc)
        {
            // The test is strictly greater than 3600 seconds, so a transaction open exactly one
            // hour is not reported.
            if (Collected(sc.TransactionCollector) && sc.Metrics.LongestRunningTransactionInSeconds > 60 * 60)
            {
                Add(RecommendationType.OpenTransactionLong, sc.Metrics.LongestRunningTransactionInSeconds);
            }
        }
    }
}
