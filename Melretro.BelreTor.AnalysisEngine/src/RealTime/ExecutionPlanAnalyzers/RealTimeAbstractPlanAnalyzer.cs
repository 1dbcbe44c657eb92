using System;
using System.Collections.Generic;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.BelreTor.Common.Recommendations;
using Melretro.BelreTor.Common.ShowPlan;
using Melretro.BelreTor.Common;
using System.Threading;
using BBS.TracerX;

using AESettings = Melretro.BelreTor.AnalysisEngine.Properties.Settings;

namespace Melretro.BelreTor.AnalysisEngine.RealTime.ExecutionPlanAnalyzers {
    
    internal abstract class RealTimeAbstractPlanAnalyzer : 
        RealTimeExecutionPlanProcessor,
        IRealTimeAnalyzePlan {


        #region private data


        protected List<Exception> _exceptions = new List<Exception>();

        private string _className;

        /// <summary>
        /// The recommendations found in each snapshot stay here until we Clear().
        /// </summary>
        private List<IRecommendation> _recommendations = new List<IRecommendation>();


        // Keeps track of recommendation numbers added in per snapshot run.
        private RecommendationCountHelper _counter = 
            new RecommendationCountHelper(AESettings.Default.Max_RecommendationsPerType);


        #endregion


        #region properties

        /// <summary>
        /// Create a class name by removing namespaces and type parameters.
        /// Cache it.
        /// </summary>
        public string ClassName {
            get {
                if (this._className != null) {
                    return this._className;
                }

                // ToString is the fallback if the type name cannot be read. The result is cached
                // either way.
                string cn = this.ToString();
                try {
                    cn = this.GetType().Name;
                } catch { } // Ignore any errors

                return this._className = cn;
            }
        }


        #endregion


        #region ctor






        public RealTimeAbstractPlanAnalyzer() { }
        #endregion


        #region Analyze
        /// <summary>
        /// batch and xmlPlan are not used here; only the parsed plan is walked.
        /// </summary>
        public virtual void Analyze(string batch, string xmlPlan, ShowPlanXML plan) {
            if (plan != null) {
                Analyze(plan);
            }
        }

        public virtual void Analyze(ShowPlanXML plan) {
            Process(plan);
        }


        /// <summary>
        /// Useful for use in the loop in 'Process'
        /// </summary>
        /// <param name="blocks"></param>
        public override void Process(StmtBlockType[] blocks) {
            // Returning false from any Analyze overload prunes that whole subtree from the walk.
            if (Analyze(blocks)) {
                base.Process(blocks);
            }
        }

        /// <summary>
        /// Useful for use in the loop in overriden 'Process'
        /// </summary>
        /// <param name="block"></param>
        public override void Process(StmtBlockType block) {
            if (Analyze(block)) {
                base.Process(block);
            }
        }

        public override void Process(BaseStmtInfoType stmt) {
            if (Analyze(stmt)) {
                base.Process(stmt);
            }
        }

        public override void Process(StmtSimpleType stmt) {
            if (Analyze(stmt)) {
                base.Process(stmt);
            }
        }

        public override void Process(QueryPlanType plan) {
            if (Analyze(plan)) {
                base.Process(plan);
            }
        }


        #region Virtual Methods


        // Default to 'true' always analyze unless overridden
        public virtual bool Analyze(StmtBlockType[] blocks) { return true; }
        /// <summary>
        /// The defaults return true so the full plan is walked unless an override prunes it.
        /// </summary>
        public virtual bool Analyze(StmtBlockType block) { return true; }
        public virtual bool Analyze(BaseStmtInfoType stmt) { return true; }
        public virtual bool Analyze(StmtSimpleType stmt) { return true; }
        public virtual bool Analyze(QueryPlanType plan) { return true; }


        #endregion

        #endregion



        #region AnalyzerInterface


        /// <summary>
        /// Clears this analyzer. Call this before analyzing a new query plan.
        /// </summary>
        public virtual void Clear() {
            // New lists are created rather than cleared, so collections returned earlier keep
            // their contents.
            this._recommendations = new List<IRecommendation>();
            _exceptions = new List<Exception>();
        }

        /// <summary>
        /// Gets the recommendations resulting from Analyze().
        /// </summary>
        /// <returns>Recommendations that came out of Analyze()</returns>
        public virtual IEnumerable<IRecommendation> GetRecommendations() {
            // Returns the live list, which later AddRecommendation calls will change.
            return this._recommendations;
        }




        /// <summary>
        /// Standard method that an analyzer uses to add recommendations one at a time.
        /// Can do handling transparently, and without the need to use a collection.
        /// Still respects handling count limits.
        /// <para>Especically useful in 'ForEach' statements, where recommendations are added in multiple threads. </para>
        /// </summary>
        /// <param name="recs"> Collection of recommendations, where some maybe null </param>
        protected void AddRecommendations(IEnumerable<IRecommendation> recs) {
            if (recs == null) {
                return;
            }

            foreach (IRecommendation r in recs) {
                AddRecommendation(r);
            }
        }




        /// <summary>
        /// Standard method that an analyzer uses to add recommendations.
        /// </summary>
        /// <param name="r"> A single recommendation. May be null. </param>
        protected void AddRecommendation(IRecommendation r) {
            if (r == null) {
                return;
            }

            // The per-type limit is checked first, and a rejected recommendation is never counted.
            if (!this._counter.Allow(r.RecommendationType)) {
                _logX.DebugFormat("Recommendation limit exceeded :{0} - {1}",
                                   r.ID, r.FindingText);
                return;
            }

            // Zero or a negative value disables the cap. With a cap of 50, the 51st and later
            // recommendations are dropped.
            if (AESettings.Default.Max_RecommendationsPerAnalyzer > 0) {
                if (this._recommendations.Count >= AESettings.Default.Max_RecommendationsPerAnalyzer) {
                    using (_logX.InfoCall(string.Format("{0}.AddRecommendation() limit of {1} encountered",
                                                ClassName, AESettings.Default.Max_RecommendationsPerAnalyzer))) {
                        _logX.InfoFormat("Recommendation being thrown away due to limit of {0} recommendations",
                                        AESettings.Default.Max_RecommendationsPerAnalyzer);
                        _logX.InfoFormat("Recommendation:{0} - {1}", r.ID, r.FindingText);
                    }

                    return;
                }
            }

            // Counted only when actually stored, so dropped recommendations use no per-type quota.
            this._counter.Add(r);
            this._recommendations.Add(r);
        }




        /// <summary>
        /// Does a cancel check when necessary.
        /// Call this at the beginning of each 'block' or method which 
        ///     does significant work.
        /// </summary>
        protected void CheckCancel(){
            // Only sees a pending Thread.Abort on the current thread.
            if ((Thread.CurrentThread.ThreadState & ThreadState.AbortRequested) != 0) {
                throw new OperationCanceledException();
            }
        }


        /// <summary>
        /// Gets the exceptions resulting from the last Analyze().
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<Exception> GetExceptions() {
            return this._exceptions;
        }



        protected static Logger _logX = Logger.GetLogger("RealTimeAbstractPlanAnalyzer");
        #endregion
    }
}
