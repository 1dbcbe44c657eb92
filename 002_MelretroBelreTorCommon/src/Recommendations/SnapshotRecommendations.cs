using System;

namespace Melretro.BelreTor.Common.Recommendations
{
    /// <summary>
    /// An index (or heap) that page compression would make much smaller.
    /// </summary>
    [Serializable]
    public class PageCompressionRecommendation : Recommendation, IProvideTableName
    {
        public PageCompressionRecommendation() : base(RecommendationType.PageCompression)
        {
            Category = "I/O";
        }

        public string DatabaseName { get; set; }
        public string SchemaName { get; set; }
        public string TableName { get; set; }

        /// <summary>
        /// Empty for a heap.
        /// </summary>
        public string IndexName { get; set; }
        public long CurrentSizeKB { get; set; }
        public long CompressedSizeKB { get; set; }

        string IProvideDatabase.Database
        {
            get { return DatabaseName; }
        }

        string IProvideTableName.Schema
        {
            get { return SchemaName; }
        }

        string IProvideTableName.Table
        {
            get { return TableName; }
        }

        protected override object[] FindingValues
        {
            get { return new object[] { DatabaseName, SchemaName, TableName, IndexName, CurrentSizeKB, CompressedSizeKB }; }
        }
    }

    /// <summary>
    /// The Themes service runs on the server.
    /// </summary>
    [Serializable]
    public class CpuThemesRecommendation : Recommendation
    {
        public CpuThemesRecommendation() : base(RecommendationType.CpuThemes)
        {
            Category = "Processor";
        }
    }

    /// <summary>
    /// Several SQL Server instances compete for the machine's processors.
    /// </summary>
    [Serializable]
    public class CpuMultipleInstancesRecommendation : Recommendation
    {
        public CpuMultipleInstancesRecommendation(int instanceCount) : base(RecommendationType.CpuMultipleInstances, instanceCount)
        {
            Category = "Processor";
        }
    }
}
