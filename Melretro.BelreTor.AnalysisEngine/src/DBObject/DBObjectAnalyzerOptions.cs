using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.State;

namespace Melretro.BelreTor.AnalysisEngine.DBObject
{
    /// <summary>
    /// Use for quickly setting options in the derived types.
    /// </summary>
    public class DBObjectAnalyzerOptions : BaseOptions
    {
        /// <summary>
        /// Adds nothing to BaseOptions. It only gives the analysis options a concrete type and
        /// passes the state through.
        /// </summary>
        public DBObjectAnalyzerOptions(AnalysisState state)
            : base(state)
        {
        }
    }
}
