using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Melretro.BelreTor.Common.Recommendations;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Analyzers
{
    /// <summary>
    /// Looks at one area of the collected snapshot and reports what it finds.
    /// </summary>
    internal interface IAnalyzeSnapshot
    {
        string GetDescription();

        void Analyze(SnapshotCommonRecommendations common, SnapshotCollector sc, SqlConnection conn);

        IEnumerable<IRecommendation> GetRecommendations();

        IEnumerable<Exception> GetExceptions();
    }

    /// <summary>
    /// Keeps an analyzer's recommendations, all of its area's category, and its exceptions: a
    /// failure of one analyzer is kept and the analysis goes on.
    /// </summary>
    internal abstract class SnapshotAnalyzerBase : IAnalyzeSnapshot
    {
        private static BBS.TracerX.Logger _logX = BBS.TracerX.Logger.GetLogger("SnapshotAnalyzer");

        private readonly string _category;
        private readonly List<IRecommendation> _recommendations = new List<IRecommendation>();
        private readonly List<Exception> _exceptions = new List<Exception>();

        protected SnapshotAnalyzerBase(string category)
        {
            _category = category;
        }

        public string GetDescription()
        {
            return string.Format("Analyzing {0}...", _category);
        }

        public void Analyze(SnapshotCommonRecommendations common, SnapshotCollector sc, SqlConnection conn)
        {
            using (_logX.DebugCall(GetType().Name + ".Analyze"))
            {
                try
                {
                    Analyze(common, sc);
                }
                catch (Exception ex) when (!(ex is OperationCanceledException))
                {
                    Melretro.BelreTor.Common.ExceptionLogger.Log(_logX, GetType().Name + ".Analyze Exception:", ex);
                    _exceptions.Add(ex);
                }
            }
        }

        protected abstract void Analyze(SnapshotCommonRecommendations common, SnapshotCollector sc);

        /// <summary>
        /// A finding of the type, showing the values in its description.
        /// </summary>
        protected void Add(RecommendationType type, params object[] values)
        {
            _recommendations.Add(new Recommendation(type, values) { Category = _category });
        }

        protected void Add(Recommendation recommendation)
        {
            _recommendations.Add(recommendation);
        }

        /// <summary>
        /// The collector ran and read its data.
        /// </summary>
        protected static bool Collected(Collectors.ICollector collector)
        {
            return collector != null && collector.IsDataValid;
        }

        public IEnumerable<IRecommendation> GetRecommendations()
        {
            return _recommendations;
        }

        public IEnumerable<Exception> GetExceptions()
        {
            return _exceptions;
        }
    }
}
