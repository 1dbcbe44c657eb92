/*
 * Reports non-ALL UNION operators, one recommendation per statement that contains any. The walk
 * keeps the current statement and a list of UNION expressions seen since it began. Each time a new
 * statement fragment appears, the gathered list is reported against the previous statement and
 * cleared, and a last flush after the loop covers the final statement. A statement nested in
 * another starts its own group, so unions found after it are attributed to it.
 */
namespace Melretro.BelreTor.AnalysisEngine.BestPractices.Queries
{
	using System.Collections.Generic;
	using Melretro.BelreTor.AnalysisEngine;
	using Melretro.BelreTor.AnalysisEngine.Helpers;
	using Melretro.BelreTor.Common.Recommendations;
	using Microsoft.SqlServer.TransactSql.ScriptDom;

	internal class UnionSetAbuseAnalyzer : AbstractQueryAnalyzer
	{
		public UnionSetAbuseAnalyzer(string database) : base(database){}

		public override void Analyze(string script, TSqlStatement fragment)
		{
			base.Analyze(script, fragment);

			TSqlFragmentWalker walker = new TSqlFragmentWalker();
			IEnumerator<TSqlFragment> frags = walker.GetEnumerator(fragment, true);

			TSqlStatement currStatement = null;
			List<BinaryQueryExpression> unionExpressions = new List<BinaryQueryExpression>();

			while (frags.MoveNext() == true)
			{
				TSqlFragment curr = frags.Current;
				if (curr is TSqlStatement)
				{
					// new statement
					if (unionExpressions.Count > 0)
					{
						// Flushes the previous statement's unions before switching; without this
						// they would be cleared unreported.
						Analyze(script, currStatement, unionExpressions);
					}
	
					currStatement = (TSqlStatement)curr;
					unionExpressions.Clear();
				}
				else if (curr is BinaryQueryExpression)
				{
					BinaryQueryExpression bqe = (BinaryQueryExpression)curr;
					// UNION ALL is ignored; only plain UNION is collected.
					if(bqe.BinaryQueryExpressionType == BinaryQueryExpressionType.Union && bqe.All == false)
					{
						unionExpressions.Add(bqe);
					}
				}
			}
			
			// The last statement has no following statement to trigger its flush.
			if (unionExpressions.Count > 0)
			{
				Analyze(script, currStatement, unionExpressions);
			}
		}

		private void Analyze(string script, TSqlStatement currentStatement, List<BinaryQueryExpression> unionExpressions)
		{
			OffendingSql offender = new OffendingSql();
			offender.Script = script;
			offender.StatementSelection = TSqlParsingHelpers.GetSelectionRectangle(currentStatement);
			
			// Walks the list in reverse, so focus selections come out in the opposite order to the
			// walk.
			for (int it = unionExpressions.Count - 1; it >= 0; it--)
			{
				BinaryQueryExpression curr = unionExpressions[it];
				TSqlParserToken unionToken = null;
				// Scans the tokens between the left and right query expressions for the UNION
				// keyword; if none is found no focus is added, but the recommendation is still
				// raised.
				for (int st = curr.FirstQueryExpression.LastTokenIndex; st < curr.SecondQueryExpression.FirstTokenIndex; st++)
				{
					if (curr.ScriptTokenStream[st].TokenType == TSqlTokenType.Union)
					{
						unionToken = curr.ScriptTokenStream[st];
						break;
					}
				}

				if (unionToken != null)
				{
					offender.FocusSelections.Add(TSqlParsingHelpers.GetSelectionRectangle(unionToken));
				}
			}
					
			TSqlRecommendation rec = new TSqlRecommendation(RecommendationType.UnionSetAbuse, Database, Application, User, Host);
			rec.Sql = offender;

			AddRecommendation(rec);
		}
	}
}
