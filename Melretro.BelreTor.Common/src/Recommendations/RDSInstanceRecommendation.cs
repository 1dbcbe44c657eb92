using System;
using Melretro.BelreTor.Common.Configuration;

namespace Melretro.BelreTor.Common.Recommendations
{
    /// <summary>
    /// A setting of an Amazon RDS DB instance: public access (the fix turns it off, the undo on
    /// again) or Multi-AZ (the fix turns it on, the undo off again). The optimization engine makes
    /// the change through the RDS API; the scripts only say so.
    /// </summary>
    [Serializable]
    public class RDSInstanceRecommendation : Recommendation, IScriptGeneratorProvider, IScriptGenerator, IUndoScriptGeneratorProvider, IUndoScriptGenerator
    {
        private const string ThroughTheApi = "-- Changed through the Amazon RDS API (ModifyDBInstance), not by a script.";

        public RDSInstanceRecommendation(RecommendationType type, params object[] findingValues) : base(type, findingValues)
        {
            Category = "Amazon RDS";
        }

        public bool IsScriptRunnable
        {
            get { return false; }
        }

        public bool IsUndoScriptRunnable
        {
            get { return false; }
        }

        public IScriptGenerator GetScriptGenerator()
        {
            return this;
        }

        public IUndoScriptGenerator GetUndoScriptGenerator()
        {
            return this;
        }

        public string GetTSqlFix(SqlConnectionInfo connectionInfo)
        {
            return ThroughTheApi;
        }

        public string GetTSqlUndo(SqlConnectionInfo connectionInfo)
        {
            return ThroughTheApi;
        }
    }
}
