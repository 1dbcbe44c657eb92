using System.Collections.Generic;
using Melretro.BelreTor.Common.Recommendations;

namespace Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers
{
    /// <summary>
    /// Counts the recommendations kept per type, so an analyzer keeps no more than the maximum of
    /// one type (a maximum of zero or less keeps all).
    /// </summary>
    public class RecommendationCountHelper
    {
        private readonly int _maxPerType;
        private readonly Dictionary<RecommendationType, int> _counts = new Dictionary<RecommendationType, int>();

        public RecommendationCountHelper(int maxPerType)
        {
            _maxPerType = maxPerType;
        }

        public bool Allow(IRecommendation r)
        {
            return Allow(r.RecommendationType);
        }

        public bool Allow(RecommendationType type)
        {
            int count;
            return _maxPerType <= 0 || !_counts.TryGetValue(type, out count) || count < _maxPerType;
        }

        public void Add(IRecommendation r)
        {
            int count;
            _counts.TryGetValue(r.RecommendationType, out count);
            _counts[r.RecommendationType] = count + 1;
        }
    }
}
