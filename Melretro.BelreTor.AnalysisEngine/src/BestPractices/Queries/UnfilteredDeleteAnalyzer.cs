/*
 * Flags DELETE statements that remove every row of a single named table. The walk visits each
 * fragment of the statement, and every DeleteStatement found goes to the second Analyze. That
 * method reports only when the DELETE has no WHERE clause, targets a named table, has no common
 * table expressions, and its FROM clause yields at most one table source. Each report is one
 * UnfilteredDelete recommendation holding the script, the statement's selection rectangle, the
 * schemaless table name and a source object built from the database, an optional schema and the
 * base table name.
 */
namespace Melretro.BelreTor.AnalysisEngine.BestPractices.Queries
{
	using System;
	using System.Collections.Generic;
	using Melretro.BelreTor.AnalysisEngine;
	using Melretro.BelreTor.AnalysisEngine.Helpers;
	using Melretro.BelreTor.Common.Recommendations;
	using Microsoft.SqlServer.TransactSql.ScriptDom;

	internal class UnfilteredDeleteAnalyzer : AbstractQueryAnalyzer
	{
		public UnfilteredDeleteAnalyzer(string database) : base(database){}

		public override void Analyze(string script, TSqlStatement fragment)
		{
			base.Analyze(script, fragment);

			TSqlFragmentWalker walker = new TSqlFragmentWalker();
			IEnumerator<TSqlFragment> frags = walker.GetEnumerator(fragment, true);
			while (frags.MoveNext())
			{
				TSqlFragment curr = frags.Current;
				if (curr is DeleteStatement)
				{
					// Reached for the statement itself and for any DELETE nested inside it, so
					// each one is checked on its own.
					Analyze(script, (DeleteStatement)curr);
				}
			}
		}

		public void Analyze(string script, DeleteStatement fragment)
		{
			// DELETE FROM dbo.Orders passes this test; DELETE dbo.Orders WHERE Id = 1 and a DELETE
			// whose target is not a NamedTableReference are skipped.
			if (fragment.DeleteSpecification.WhereClause == null && fragment.DeleteSpecification.Target is NamedTableReference)
			{
				if (fragment.WithCtesAndXmlNamespaces == null || fragment.WithCtesAndXmlNamespaces.CommonTableExpressions.Count == 0)
				{
					// A missing FROM clause passes null to the helper, and the result is still
					// indexed by Count and ContainsKey below.
					Dictionary<string, TableReference> tableSources = TSqlParsingHelpers.GetTableSources(fragment.DeleteSpecification.FromClause?.TableReferences);
					// A FROM clause that joins a second table gives two sources, so a DELETE
					// driven by a join is not reported.
					if (tableSources.Count <= 1)
					{
						NamedTableReference sodmt = (NamedTableReference)fragment.DeleteSpecification.Target;
						// The normalized name is the lookup key into the FROM sources; the variant
						// with false is what the recommendation reports as TableName.
						string tableName = TSqlParsingHelpers.GetNormalizedName(sodmt.SchemaObject.Identifiers);
						string schemalessName = TSqlParsingHelpers.GetNormalizedName(sodmt.SchemaObject.Identifiers, false);
						string baseTableName = sodmt.SchemaObject.BaseIdentifier.Value;
						string schema = String.Empty;
						if (sodmt.SchemaObject.SchemaIdentifier != null)
						{
							schema = sodmt.SchemaObject.SchemaIdentifier.Value;
						}
						
						// For DELETE t FROM dbo.Orders t the target is the alias, so schema, base
						// name and schemaless name are taken again from the matching source.
						if (tableSources.ContainsKey(tableName) == true)
						{
							NamedTableReference sots = tableSources[tableName] as NamedTableReference;
							if (sots == null)
							{
								// only want to check delete for tables not views
								return;
							}

							schemalessName = TSqlParsingHelpers.GetNormalizedName(sots.SchemaObject.Identifiers, false); 
							schema = String.Empty;
							if (sots.SchemaObject.SchemaIdentifier != null)
							{
								schema = sots.SchemaObject.SchemaIdentifier.Value;
							}
							baseTableName = sots.SchemaObject.BaseIdentifier.Value;
						}
						
						OffendingSql offender = new OffendingSql();
						offender.Script = script;
						offender.StatementSelection = TSqlParsingHelpers.GetSelectionRectangle(fragment);

						TSqlRecommendationWithTable rec = new TSqlRecommendationWithTable(RecommendationType.UnfilteredDelete, Database, Application, User, Host);
						rec.Sql = offender;
						rec.TableName = schemalessName;
						
						DatabaseObjectName objectName = new DatabaseObjectName();
						objectName.DatabaseName = Database;
						// An unqualified target leaves SchemaName unset rather than empty.
						if(String.IsNullOrEmpty(schema) == false) 
						{
							objectName.SchemaName = schema;
						}
						objectName.ObjectName = baseTableName;

						rec.AddSourceObject(objectName);

						AddRecommendation(rec);
					}
				}
			}
		}
	}
}
