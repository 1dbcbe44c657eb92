/*
 * Takes parsed T-SQL apart for the recommendations: GetTableSources flattens a FROM clause's joins
 * into a lookup of row sources, keying tables without an alias by GetNormalizedName, and
 * GetSelectionRectangle turns a fragment's first and last tokens into a start and end position in
 * the script text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melretro.BelreTor.Common.Recommendations;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace Melretro.BelreTor.AnalysisEngine.Helpers
{
    internal static class TSqlParsingHelpers
    {
        /// <summary>
        /// The tables and other row sources of a FROM clause, joins taken apart, keyed by alias or,
        /// for a table without alias, by its name (case ignored).
        /// </summary>
        public static Dictionary<string, TableReference> GetTableSources(IList<TableReference> tableReferences)
        {
            Dictionary<string, TableReference> sources = new Dictionary<string, TableReference>(StringComparer.OrdinalIgnoreCase);
            if (tableReferences != null)
            {
                foreach (TableReference reference in tableReferences)
                {
                    AddTableSources(sources, reference);
                }
            }
            return sources;
        }

        private static void AddTableSources(Dictionary<string, TableReference> sources, TableReference reference)
        {
            // Joins, nested or in parentheses, are walked down to their leaf sources, so the
            // lookup never holds a join.
            if (reference is JoinTableReference join)
            {
                AddTableSources(sources, join.FirstTableReference);
                AddTableSources(sources, join.SecondTableReference);
            }
            else if (reference is JoinParenthesisTableReference parenthesis)
            {
                AddTableSources(sources, parenthesis.Join);
            }
            else
            {
                Identifier alias = (reference as TableReferenceWithAlias)?.Alias;
                NamedTableReference named = reference as NamedTableReference;
                // Key choice, for example in FROM dbo.Orders o JOIN dbo.Customers: the first
                // source gets its alias "o", the second its full name "dbo.Customers"; a source
                // with neither gets "#" plus the entries so far, such as "#2".
                string key = alias != null ? alias.Value : named != null ? GetNormalizedName(named.SchemaObject.Identifiers) : "#" + sources.Count;
                // A repeated key replaces the earlier source, so the last one wins.
                sources[key] = reference;
            }
        }

        /// <summary>
        /// The dotted name the identifiers make, without brackets or quotes; without the schema and
        /// the parts before it when includeSchema is false.
        /// </summary>
        public static string GetNormalizedName(IList<Identifier> identifiers, bool includeSchema = true)
        {
            // Skipping all but the last identifier drops server, database and schema:
            // [dbo].[Orders] gives "Orders".
            IEnumerable<Identifier> parts = includeSchema ? identifiers : identifiers.Skip(identifiers.Count - 1);
            return string.Join(".", parts.Select(i => i.Value));
        }

        public static SelectionRectangle GetSelectionRectangle(TSqlFragment fragment)
        {
            // The start comes from the first token and the end from the last one.
            SelectionRectangle selection = GetSelectionRectangle(fragment.ScriptTokenStream[fragment.FirstTokenIndex]);
            SelectionRectangle last = GetSelectionRectangle(fragment.ScriptTokenStream[fragment.LastTokenIndex]);
            selection.EndLine = last.EndLine;
            selection.EndColumn = last.EndColumn;
            return selection;
        }

        public static SelectionRectangle GetSelectionRectangle(TSqlParserToken token)
        {
            string[] lines = token.Text.Split('\n');
            return new SelectionRectangle
            {
                StartLine = token.Line,
                StartColumn = token.Column,
                EndLine = token.Line + lines.Length - 1,
                EndColumn = (lines.Length == 1 ? token.Column : 1) + lines[lines.Length - 1].TrimEnd('\r').Length - 1
            };
        }
    }
}
