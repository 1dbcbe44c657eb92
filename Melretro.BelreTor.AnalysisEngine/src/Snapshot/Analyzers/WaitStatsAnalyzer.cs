using System.Linq;
using Melretro.BelreTor.AnalysisEngine.Snapshot.SQL;
using Melretro.BelreTor.Common.Helpers;
using Melretro.BelreTor.Common.Recommendations;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Analyzers
{
    /// <summary>
    /// Names the five waits that took most of the wait time during the collection, with their
    /// category and description; the waits known to be harmless ("Excluded") are left out, of the
    /// top and of the total.
    /// </summary>
    internal class WaitStatsAnalyzer : SnapshotAnalyzerBase
    {
        public WaitStatsAnalyzer() : base("Waits") { }

        protected override void Analyze(SnapshotCommonRecommendations common, SnapshotCollector sc)
        {
            if (!Collected(sc.WaitStatsCollector))
            {
                return;
            }
            var waits = sc.WaitStatsCollector.Stats.Top(int.MaxValue)
                .Select(w => new { Wait = w, Info = WaitStatsHelper.GetWaitTypeInfo(w.Type) })
                .Where(w => w.Info == null || w.Info.Category != "Excluded")
                .ToList();
            double total = waits.Sum(w => (double)w.Wait.Time);
            foreach (var w in waits.Take(5))
            {
                Add(RecommendationType.WaitStatsTopWait, w.Wait.Type, w.Info == null ? "Other" : w.Info.Category, w.Wait.Time * 100 / total, w.Info == null ? string.Empty : w.Info.Description);
            }
        }
    }
}
