/*
 * Parses a T-SQL script file and analyzes it only when it parses with no error at all. Any parse
 * errors are printed and end the command with exit code 1 before any analyzer runs. Otherwise each
 * statement goes to three best-practice analyzers. Each analyzer fills its own list across all
 * statements, and the lists are joined into ad hoc batch results and printed only after the last
 * statement.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melretro.BelreTor.AnalysisEngine.BestPractices.Queries;
using Melretro.BelreTor.Common.Recommendations;
using Melretro.BelreTor.Common.Resources;
using Melretro.BelreTor.Common.Values;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Microsoft.Test.CommandLineParsing;

namespace Melretro.BelreTor.AnalysisEngine.Commands
{
    /// <summary>
    /// Checks every statement of a T-SQL script file (<c>--file</c>, optionally <c>--database</c>)
    /// against the query best practices and prints each recommendation with the offending statement's
    /// position.
    /// </summary>
    internal class AnalyzeBatchCommand : Command
    {
        public string File { get; set; }
        public string Database { get; set; }

        public override void Execute()
        {
            DateTime start = DateTime.Now;
            // System.IO.File is spelled out because inside this class the name File means the
            // property.
            string script = System.IO.File.ReadAllText(File);
            IList<ParseError> errors;
            // The true argument turns quoted identifiers on, so text in double quotes is read as
            // an identifier.
            TSqlFragment parsed = new TSql160Parser(true).Parse(new StringReader(script), out errors);
            foreach (ParseError error in errors)
            {
                Console.WriteLine("Parse error {0} at line {1}, column {2}: {3}", error.Number, error.Line, error.Column, error.Message);
            }
            if (errors.Count > 0)
            {
                Environment.ExitCode = 1;
                return;
            }

            List<AbstractQueryAnalyzer> analyzers = new List<AbstractQueryAnalyzer>
            {
                new UnfilteredDeleteAnalyzer(Database),
                new UnionSetAbuseAnalyzer(Database),
                new TwoExpressionCoalesceAnalyzer(Database)
            };
            // Batches split at GO are flattened in order, and every analyzer sees each statement
            // once, with the whole script text beside it.
            foreach (TSqlStatement statement in ((TSqlScript)parsed).Batches.SelectMany(b => b.Statements))
            {
                analyzers.ForEach(a => a.Analyze(script, statement));
            }

            // The recommendations come out grouped by analyzer, in the order of the list above.
            List<IRecommendation> recommendations = analyzers.SelectMany(a => a.Recommendations).ToList();
            AnalysisResults results = new AnalysisResults(Path.GetFileName(File), start, DateTime.Now, recommendations, new List<Exception>(), new AnalysisValues { AdHocBatchAnalysis = true });
            foreach (TSqlRecommendation r in results.Recommendations)
            {
                Console.WriteLine("{0} at {1}: {2}", r.ID, r.Sql.StatementSelection, BelreTorResources.GetDescription(r.ID));
                // The table line is printed only for recommendations that carry a table name.
                TSqlRecommendationWithTable withTable = r as TSqlRecommendationWithTable;
                if (withTable != null)
                {
                    Console.WriteLine("  table: {0}", withTable.TableName);
                }
                foreach (SelectionRectangle focus in r.Sql.FocusSelections)
                {
                    Console.WriteLine("  see {0}", focus);
                }
            }
            Console.WriteLine("{0} recommendation(s); server state: {1}", results.RecommendationCount, results.ServerState);
        }
    }
}
