/*
 * Checks two parts of the analysis engine. DTAHelper.WriteXMLFiles writes one tuning-input XML
 * file per database, and Read deserializes those files back for inspection. The plan walkers are
 * driven by a ShowPlan file from the test's Data folder. PlanRecorder answers the real-time
 * analyzer's block and statement callbacks with a caller-set predicate and records each query plan
 * reached. OperatorRecorder records each intrinsic, UDF and convert operator, tagged by whether
 * IsScan holds at that point.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Melretro.BelreTor.AnalysisEngine.DTA;
using Melretro.BelreTor.AnalysisEngine.ExecutionPlan;
using Melretro.BelreTor.AnalysisEngine.RealTime.ExecutionPlanAnalyzers;
using Melretro.BelreTor.Common.Helpers;
using Melretro.BelreTor.Common.ShowPlan;
using Xunit;

namespace Melretro.BelreTor.Tests
{
    public class PlanTests
    {
        [Fact]
        public void DtaInputFilesHoldOneDatabaseWithItsQueriesEach()
        {
            // A new uniquely named folder; the finally block deletes it even when an assertion
            // fails.
            string folder = Directory.CreateTempSubdirectory("dta").FullName;
            try
            {
                // "a/b" checks that a separator in the database name becomes '_' in the file name,
                // and that an empty query list still yields a file.
                var queries = new Dictionary<string, List<string>>
                {
                    { "Sales", new List<string> { "SELECT OrderId FROM dbo.Orders WHERE Total < 10", "EXEC dbo.usp_OrderTotal 7" } },
                    { "a/b", new List<string>() },
                };
                // The older file must be overwritten: only two files are expected afterwards, and
                // this one must parse as XML.
                File.WriteAllText(Path.Combine(folder, "DTA_Sales.xml"), "an older file");
                DTAHelper.WriteXMLFiles(folder, "SRV01", queries);

                // Ordinal sorting makes the order culture-independent: 'S' (0x53) sorts before 'a'
                // (0x61), so DTA_Sales.xml comes first.
                Assert.Equal(new[] { "DTA_Sales.xml", "DTA_a_b.xml" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
                string text = File.ReadAllText(Path.Combine(folder, "DTA_Sales.xml"));
                // The raw-text checks pin the namespaces and element order, which deserializing
                // would not reveal.
                Assert.Contains("<DTAXML xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://schemas.microsoft.com/sqlserver/2004/07/dta\">", text);
                Assert.Matches(new Regex(@"<DTAInput>\s*<Server>.*</Server>\s*<Workload>.*</Workload>\s*<TuningOptions>.*<MaxColumnsInIndex>1023</MaxColumnsInIndex>" +
                                         @"\s*<FeatureSet>IDX_IV</FeatureSet>\s*<Partitioning>NONE</Partitioning>\s*<KeepExisting>NONE</KeepExisting>", RegexOptions.Singleline), text);

                DTAInputType sales = Read(folder, "DTA_Sales.xml");
                Assert.Equal("SRV01", sales.Server.Name);
                Assert.Equal("Sales", Assert.Single(sales.Server.Database).Name);
                Assert.Equal(queries["Sales"], sales.Workload.Items.Cast<WorkloadTypeEventString>().Select(e => e.Value));
                TuningOptionsType options = sales.TuningOptions;
                // The four tuning options are compared as one tuple, so a mismatch shows all four
                // values at once.
                Assert.Equal((5u, 100u, 15u, 1023u), (options.TuningTimeInMin, options.StorageBoundInMB, options.MaxKeyColumnsInIndex, options.MaxColumnsInIndex));

                DTAInputType other = Read(folder, "DTA_a_b.xml");
                Assert.Equal("a/b", Assert.Single(other.Server.Database).Name);
                Assert.NotNull(other.Workload);
                // An empty query list still writes a Workload element, but with no items, which
                // deserializes to null Items.
                Assert.Null(other.Workload.Items);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        private static DTAInputType Read(string folder, string file)
        {
            using (FileStream stream = File.OpenRead(Path.Combine(folder, file)))
            {
                return ((DTAXML)new XmlSerializer(typeof(DTAXML)).Deserialize(stream)).DTAInput;
            }
        }

        [Fact]
        public void PlanWalksSkipStoredProcedureStatementsAndStopBelowAPrunedNode()
        {
            string xml = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "Plans", "SalesBatch.xml"));
            ShowPlanXML plan = (ShowPlanXML)new XmlSerializer(typeof(ShowPlanXML)).Deserialize(new StringReader(xml));
            // The plan holds one batch with one statement block.
            StmtBlockType block = Assert.Single(Assert.Single(plan.BatchSequence));
            // Positions 1, 4 and 5 pick the plans the walk should reach; the expectations list no
            // other statement's plan.
            BaseStmtInfoType[] stmts = block.Items;
            QueryPlanType select = ((StmtSimpleType)stmts[1]).QueryPlan;
            QueryPlanType condition = ((StmtCondType)stmts[4]).Condition.QueryPlan;
            QueryPlanType cursor = Assert.Single(((StmtCursorType)stmts[5]).CursorPlan.Operation).QueryPlan;

            // The real-time processor leaves out the statements of called procedures, system or not.
            var cases = new (Func<object, bool> Keep, QueryPlanType[] Walked)[]
            {
                (o => true, new[] { select, condition, cursor }),
                (o => o != stmts[1], new[] { condition, cursor }),
                (o => o != block, new QueryPlanType[0]),
            };
            // Rejecting statement 1 drops only its plan, and rejecting the block drops all three,
            // so a false answer prunes the walk below that node.
            foreach (var c in cases)
            {
                var recorder = new PlanRecorder { Keep = c.Keep };
                ((IRealTimeAnalyzePlan)recorder).Analyze("batch", xml, plan);
                Assert.Equal(c.Walked, recorder.Plans);
            }

            // The operator walk goes into a user procedure, not into a system one.
            var operators = new OperatorRecorder();
            operators.Traverse(plan);
            // IsScan is true only at the first convert operator, so the same operator type is
            // labelled differently by context.
            Assert.Equal(new[] { "Convert scan", "UDF", "Convert" }, operators.Seen);
        }

        private class PlanRecorder : RealTimeAbstractPlanAnalyzer
        {
            /// <summary>
            /// Set per case by the test; its answer is what the walker receives for blocks and
            /// statements.
            /// </summary>
            public Func<object, bool> Keep;
            public List<QueryPlanType> Plans = new List<QueryPlanType>();

            public override bool Analyze(StmtBlockType block) { return Keep(block); }
            public override bool Analyze(BaseStmtInfoType stmt) { return Keep(stmt); }
            /// <summary>
            /// Returns true, so a reached plan never stops the walk.
            /// </summary>
            public override bool Analyze(QueryPlanType plan) { Plans.Add(plan); return true; }
        }

        private class OperatorRecorder : ExecutionPlanOperators
        {
            public List<string> Seen = new List<string>();

            public OperatorRecorder() : base(new SqlSystemObjectManager()) { }

            /// <summary>
            /// IsScan is read when the operator is reached, so the label reflects the walker's
            /// position, not the operator alone.
            /// </summary>
            protected override void Process(IntrinsicType it) { Seen.Add(IsScan() ? "Intrinsic scan" : "Intrinsic"); }
            protected override void Process(UDFType udf) { Seen.Add(IsScan() ? "UDF scan" : "UDF"); }
            protected override void Process(ConvertType ct) { Seen.Add(IsScan() ? "Convert scan" : "Convert"); }
        }
    }
}
