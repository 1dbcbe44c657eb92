namespace Melretro.BelreTor.Common.Recommendations
{
    /// <summary>
    /// One finding of an analysis, with its category, impact and rank.
    /// </summary>
    public interface IRecommendation
    {
        string ID { get; }
        RecommendationType RecommendationType { get; }
        string FindingText { get; }
        string Category { get; }
        int ImpactFactor { get; }
        int ComputedRankFactor { get; }
        int RankID { get; }
        bool IsScriptGeneratorProvider { get; }
        bool IsUndoScriptGeneratorProvider { get; }
    }
}
