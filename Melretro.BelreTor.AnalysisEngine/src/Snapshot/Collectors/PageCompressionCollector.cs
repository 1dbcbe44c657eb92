/*
 * Turns each table of page compression candidates into PageCompressionCandidate objects and
 * appends them to one list. It then passes the table to the base class. No snapshot object of its
 * own is built.
 */
namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
    using Melretro.BelreTor.AnalysisEngine.Batches;
    using Melretro.BelreTor.AnalysisEngine.Snapshot.SQL;
    using System.Collections.Generic;
    using System.Data;

    internal class PageCompressionCollector : NamedValuesCollectorBase
    {
        /// <summary>
        /// Not cleared between tables, so CandidateCount is the total over every table added. For
        /// example, tables of 10 and then 4 rows give 14.
        /// </summary>
        private List<Melretro.BelreTor.AnalysisEngine.Snapshot.SQL.PageCompressionCandidate> _candidates = new List<Melretro.BelreTor.AnalysisEngine.Snapshot.SQL.PageCompressionCandidate>();

        public int CandidateCount { get { return _candidates.Count; } }

        public IEnumerable<Melretro.BelreTor.AnalysisEngine.Snapshot.SQL.PageCompressionCandidate> Candidates { get { return _candidates; } }

        public PageCompressionCollector(ServerVersion ver, int interval, int max)
            : base(BatchFinder.GetBatch("GetCompressionCandidates", ver), interval, max)
        { }

        public override string GetNonObfuscatedClassName()
        { return "PageCompressionCollector"; }

        protected override void AddSnapshot(DataTable dt)
        {
            foreach (DataRow dr in dt.Rows)
            {
                _candidates.Add(new PageCompressionCandidate(dr));
            }

            base.AddSnapshot(dt);
        }

    }
}
