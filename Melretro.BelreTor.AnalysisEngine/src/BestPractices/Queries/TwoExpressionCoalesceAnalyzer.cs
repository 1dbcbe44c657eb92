using System.Collections.Generic;
using Melretro.BelreTor.Common.Recommendations;
using Melretro.BelreTor.AnalysisEngine.Helpers;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace Melretro.BelreTor.AnalysisEngine.BestPractices.Queries
{
    internal class TwoExpressionCoalesceAnalyzer : AbstractQueryAnalyzer
    {
        public TwoExpressionCoalesceAnalyzer(string database)
            : base(database)
        {
        }

        public override void Analyze(string script, TSqlStatement fragment)
        {
            base.Analyze(script, fragment);

            // Build out a collection, per statement, of the coalesce expressions having no more than 2 expressions
            TSqlFragmentWalker walker = new TSqlFragmentWalker();
            IEnumerator<TSqlFragment> fragments = walker.GetEnumerator(fragment, true);

            TSqlStatement currentStatement = null;
            List<CoalesceExpression> coalesceExpressions = new List<CoalesceExpression>();
            // Statements nest, so any statement node closes the previous group; a COALESCE belongs
            // to the most recently entered statement, not necessarily its outermost one.
            while (fragments.MoveNext())
            {
                TSqlFragment current = fragments.Current;

                if (current is TSqlStatement)
                {
                    // if the next statement is a new statement we know we've obtained 
                    // all the coalesce expressions for the current statement so we can 
                    // flush this statement out as an anti-pattern if it exists
                    if (coalesceExpressions.Count > 0)
                    {
                        // Each flush produces one recommendation per statement, covering all its
                        // qualifying COALESCE calls at once.
                        Analyze(script, currentStatement, coalesceExpressions);
                    }

                    currentStatement = (TSqlStatement)current;
                    // Clearing after the flush keeps calls from one statement out of the next
                    // statement's recommendation.
                    coalesceExpressions.Clear();
                }
                else if (current is CoalesceExpression && ((CoalesceExpression)current).Expressions.Count <= 2)
                {
                    coalesceExpressions.Add((CoalesceExpression)current);
                }
            }

            // if there were coalesce expressions in the last statement flush them out here for analysis
            if (coalesceExpressions.Count > 0)
            {
                // The walk ends without a following statement node, so the last group must be
                // flushed here or it would be lost.
                Analyze(script, currentStatement, coalesceExpressions);
            }
        }

        private void Analyze(string script, TSqlStatement currentStatement, List<CoalesceExpression> coalesceExpressions)
        {
            // The whole statement is the selection, and each collected call is added as a focus
            // selection inside it.
            OffendingSql offendingPattern = new OffendingSql();
            offendingPattern.Script = script;

            offendingPattern.StatementSelection = TSqlParsingHelpers.GetSelectionRectangle(currentStatement);
            foreach (var expression in coalesceExpressions)
            {
                offendingPattern.FocusSelections.Add(TSqlParsingHelpers.GetSelectionRectangle(expression));
            }

            TSqlRecommendation recommendation;

            recommendation = new TSqlRecommendation(RecommendationType.TwoExpressionCoalesce, Database, Application, User, Host);
            recommendation.Sql = offendingPattern;
            AddRecommendation(recommendation);
        }
    }
}
