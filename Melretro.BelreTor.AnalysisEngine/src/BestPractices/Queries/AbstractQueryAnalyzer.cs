using System.Collections.Generic;
using BBS.TracerX;
using Melretro.BelreTor.Common.Recommendations;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace Melretro.BelreTor.AnalysisEngine.BestPractices.Queries
{
    /// <summary>
    /// Base of the best-practice checks of T-SQL statements: each check looks at one statement at a
    /// time and collects its recommendations, tagged with where the script came from.
    /// </summary>
    internal abstract class AbstractQueryAnalyzer
    {
        private static Logger _logX = Logger.GetLogger("AbstractQueryAnalyzer");
        private readonly List<IRecommendation> _recommendations = new List<IRecommendation>();

        protected AbstractQueryAnalyzer(string database)
        {
            Database = database;
        }

        public string Database { get; private set; }
        public string Application { get; set; }
        public string User { get; set; }
        public string Host { get; set; }

        public IList<IRecommendation> Recommendations
        {
            get { return _recommendations; }
        }

        public virtual void Analyze(string script, TSqlStatement fragment)
        {
            _logX.DebugFormat("{0} analyzing the statement at line {1}", GetType().Name, fragment.StartLine);
        }

        protected void AddRecommendation(IRecommendation recommendation)
        {
            _recommendations.Add(recommendation);
        }
    }
}
