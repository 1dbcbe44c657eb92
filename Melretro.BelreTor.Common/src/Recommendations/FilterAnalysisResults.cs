/*
 * Names the kinds of analysis result filter, numbered 0 to 7. Display text for each is held in a
 * System.ComponentModel Description attribute.
 */
using System.ComponentModel;

namespace Melretro.BelreTor.Common.Recommendations
{
    public enum FilterAnalysisResults
    {
        [Description("Unknown")]
        Unknown = 0,
        [Description("Applications")]
        Applications = 1,
        [Description("Categories")]
        Categories = 2,
        [Description("Databases")]
        Databases = 3,
        [Description("Logins")]
        Logins = 4,
        /// <summary>
        /// This display text, like the prioritized entry below, drops the member's "Description"
        /// suffix.
        /// </summary>
        [Description("Recommendation")]
        RecommendationDescription = 5,
        [Description("Workstations")]
        Workstations = 6,
        [Description("Prioritized Recommendation")]
        PrioritizedRecommendationDescription = 7
    }
}
