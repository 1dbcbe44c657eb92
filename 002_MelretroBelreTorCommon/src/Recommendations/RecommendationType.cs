namespace Melretro.BelreTor.Common.Recommendations
{
    /// <summary>
    /// The kinds of recommendation; a recommendation's ID is its type's name.
    /// </summary>
    public enum RecommendationType
    {
        UnfilteredDelete,
        UnionSetAbuse,
        TwoExpressionCoalesce
    }
}
