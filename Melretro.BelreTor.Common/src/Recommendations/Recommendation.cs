using System;
using System.Globalization;
using System.Security.Cryptography;

using Melretro.BelreTor.Common.Configuration;
using Melretro.BelreTor.Common.Resources;

namespace Melretro.BelreTor.Common.Recommendations
{
    /// <summary>
    /// Base of every recommendation: its type gives its ID. A finding of no class of its own is a
    /// Recommendation of its type, with the values its description shows.
    /// </summary>
    [Serializable]
    public class Recommendation : IRecommendation
    {
        private readonly object[] _findingValues;

        public Recommendation(RecommendationType recommendationType, params object[] findingValues)
        {
            RecommendationType = recommendationType;
            _findingValues = findingValues;
        }

        public RecommendationType RecommendationType { get; private set; }

        public string ID
        {
            get { return RecommendationType.ToString(); }
        }

        /// <summary>
        /// What was found: the description of the recommendation's type, showing the finding's
        /// values in its {0}, {1}, ... places.
        /// </summary>
        public virtual string FindingText
        {
            get { return string.Format(CultureInfo.InvariantCulture, BelreTorResources.GetDescription(ID) ?? ID, FindingValues ?? new object[0]); }
        }

        protected virtual object[] FindingValues
        {
            get { return _findingValues; }
        }

        public string Category { get; set; }

        public int ImpactFactor { get; set; }

        public int ComputedRankFactor { get; set; }

        public int RankID { get; set; }

        public bool IsScriptGeneratorProvider
        {
            get { return this is IScriptGeneratorProvider; }
        }

        public bool IsUndoScriptGeneratorProvider
        {
            get { return this is IUndoScriptGeneratorProvider; }
        }
    }

    /// <summary>
    /// Defines the type of a function referenced in the plan cache.
    /// </summary>
    [Serializable]
    public enum FunctionType
    {
        /// <summary>
        /// Intrinsic functions like GetDate() and RTRIM()
        /// </summary>
        Intrinsic,

        /// <summary>
        /// User-Defined Functions
        /// </summary>
        UserDefined
    }

    /// <summary>
    /// Defines the lock type of a row or a page.
    /// </summary>
    [Serializable]
    public enum IndexLockType
    {
        /// <summary>
        /// Represents an Alloc Page lock
        /// </summary>
        Page,

        /// <summary>
        /// Represents a row lock
        /// </summary>
        Row,
    }
}
