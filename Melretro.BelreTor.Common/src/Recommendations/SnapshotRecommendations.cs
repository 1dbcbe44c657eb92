using System;
using Melretro.BelreTor.Common.Configuration;

namespace Melretro.BelreTor.Common.Recommendations
{
    /// <summary>
    /// An index (or heap) that page compression would make much smaller.
    /// </summary>
    [Serializable]
    public class PageCompressionRecommendation : Recommendation, IScriptGeneratorProvider, IScriptGenerator, IUndoScriptGeneratorProvider, IUndoScriptGenerator, IProvideTableName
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

        public bool IsScriptRunnable
        {
            get { return true; }
        }

        public bool IsUndoScriptRunnable
        {
            get { return true; }
        }

        public IScriptGenerator GetScriptGenerator()
        {
            return this;
        }

        public IUndoScriptGenerator GetUndoScriptGenerator()
        {
            return this;
        }

        /// <summary>
        /// Rebuilds the index (or the heap) with page compression.
        /// </summary>
        public string GetTSqlFix(SqlConnectionInfo connectionInfo)
        {
            return GetRebuild("PAGE");
        }

        /// <summary>
        /// Rebuilds the index (or the heap) as it was found: without compression.
        /// </summary>
        public string GetTSqlUndo(SqlConnectionInfo connectionInfo)
        {
            return GetRebuild("NONE");
        }

        private string GetRebuild(string compression)
        {
            string table = Quote(DatabaseName) + "." + Quote(SchemaName) + "." + Quote(TableName);
            return (string.IsNullOrEmpty(IndexName) ? "ALTER TABLE " + table : "ALTER INDEX " + Quote(IndexName) + " ON " + table)
                + " REBUILD WITH (DATA_COMPRESSION = " + compression + ");";
        }

        private static string Quote(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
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
