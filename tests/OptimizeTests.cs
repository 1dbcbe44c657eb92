/*
 * Runs the Optimize and Undo commands end to end against a StandInServer and checks both the SQL
 * batches the server logged and the outcome recorded in the saved analysis. The constructor
 * redirects the process-wide results folder to a fresh temporary folder and saves a
 * four-recommendation analysis there. Dispose restores the setting and removes the folder. Run
 * starts a server with its own log, invokes the command with the saved file's name and a rank, and
 * returns the exit code, output and logged batches. ReadBack reloads the saved results to see what
 * a command persisted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Melretro.BelreTor.AnalysisEngine.Engine;
using Melretro.BelreTor.Common;
using Melretro.BelreTor.Common.Audit;
using Melretro.BelreTor.Common.Configuration;
using Melretro.BelreTor.Common.Recommendations;
using Melretro.BelreTor.Common.Values;
using SqlServerStandIn;
using Xunit;

namespace Melretro.BelreTor.Tests
{
    /// <summary>The Optimize and Undo commands on a saved analysis, against the SQL Server stand-in.</summary>
    public class OptimizeTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps each test instance's saved analysis and logs apart from every
        /// other instance's.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "optimize-test-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Captured before the constructor changes it, because CommonSettings.Default is shared by
        /// the whole process and Dispose must put it back.
        /// </summary>
        private readonly string _oldFolder = CommonSettings.Default.AnalysisResultsFolder;
        private readonly string _file;

        public OptimizeTests()
        {
            // Set before Save below, so the analysis is written into this test's folder.
            CommonSettings.Default.AnalysisResultsFolder = _folder;
            // Each rank serves a test below: 1 has no script, 2 is an ordinary index, 3 has an
            // empty IndexName and a ']' in its table name, and 4 is the table on which the server
            // refuses the batch.
            List<IRecommendation> recommendations = new List<IRecommendation>
            {
                new CpuThemesRecommendation { RankID = 1 },
                new PageCompressionRecommendation { RankID = 2, DatabaseName = "Sales", SchemaName = "dbo", TableName = "Orders", IndexName = "IX_Orders_Date" },
                new PageCompressionRecommendation { RankID = 3, DatabaseName = "Sales", SchemaName = "dbo", TableName = "Order]Lines", IndexName = "" },
                new PageCompressionRecommendation { RankID = 4, DatabaseName = "Sales", SchemaName = "dbo", TableName = "Locked", IndexName = "PK_Locked" }
            };
            // Saved as Analyze saves it; the commands find it by its name in the results folder.
            _file = Path.GetFileName(new AnalysisResults("standin", DateTime.Now, DateTime.Now, recommendations, new List<Exception>(), new AnalysisValues()).Save());
        }

        /// <summary>
        /// xUnit creates an instance per test and disposes it afterwards, so the setting is
        /// restored before the folder with its logs and state is deleted.
        /// </summary>
        public void Dispose()
        {
            CommonSettings.Default.AnalysisResultsFolder = _oldFolder;
            Directory.Delete(_folder, true);
        }

        /// <summary>Runs the command on recommendation n; returns its run and the batches the stand-in logged.</summary>
        private (int Code, string Out, string Err, string[] Batches) Run(string command, int n, string password = AnalyzeTests.Password)
        {
            // A new log per call keeps an earlier call's batches, such as Optimize's before Undo,
            // out of this call's result.
            string log = Path.Combine(_folder, Guid.NewGuid().ToString("N") + ".log");
            (int Code, string Out, string Err) run;
            using (StandInServer server = new StandInServer(AnalyzeTests.DataFolder("Optimize"), log))
            {
                // The rank travels as text like the other arguments; the password defaults to the
                // valid one, so only the login-failure case overrides it.
                run = StartTests.Run(command, _file, n.ToString(), "--server", server.DataSource, "--user", "sa", "--password", password);
            }
            // A missing log counts as no requests, so a command that fails before reaching the
            // server yields an empty batch list rather than an exception.
            string[] requests = File.Exists(log) ? File.ReadAllLines(log) : new string[0];
            // Each log line is one JSON object; only entries of kind "batch" are kept, and their
            // text is what the assertions match.
            return (run.Code, run.Out, run.Err, requests.Select(l => JsonDocument.Parse(l).RootElement)
                .Where(e => e.GetProperty("kind").GetString() == "batch").Select(e => e.GetProperty("text").GetString()).ToArray());
        }

        /// <summary>The outcome of recommendation n as a later run reads it back from the results' state file.</summary>
        private RecommendationExecutionStatus ReadBack(int n)
        {
            // Loaded from disk again, so the assertion sees what the command persisted rather than
            // any in-memory state.
            AnalysisResults results = AnalysisResults.LoadFile(_file);
            // Single throws unless exactly one recommendation has rank n, so ReadBack works only
            // for ranks 1 to 4.
            return results.GetExecutionStatus(results.Recommendations.Single(r => r.RankID == n));
        }

        [Fact]
        public void OptimizeThenUndoRebuildsTheIndexAndRecordsTheOutcome()
        {
            var optimize = Run("Optimize", 2);

            Assert.Equal(0, optimize.Code);
            string batch = Assert.Single(optimize.Batches);
            Assert.StartsWith(" set lock_timeout 20000;", batch);
            Assert.EndsWith("ALTER INDEX [IX_Orders_Date] ON [Sales].[dbo].[Orders] REBUILD WITH (DATA_COMPRESSION = PAGE);", batch.TrimEnd());
            // Each output line is a status and an id, with '-' for run-wide events and the rank
            // for per-recommendation steps, followed by the recorded state.
            Assert.Equal("OptimizationBeginStep -: Starting optimization\nOptimizationBeginStep 2: \nOptimizationEndStep 2: \nOptimizationFinish -: Optimization complete\n" +
                "Recorded for 2: complete True, undone False, error: none\n", optimize.Out);
            Assert.True(ReadBack(2).OptimizationComplete);

            // Undo reads the same saved file and sends the reverse rebuild; afterwards complete
            // reads False and undone reads True.
            var undo = Run("Undo", 2);

            Assert.Equal(0, undo.Code);
            Assert.EndsWith("ALTER INDEX [IX_Orders_Date] ON [Sales].[dbo].[Orders] REBUILD WITH (DATA_COMPRESSION = NONE);", Assert.Single(undo.Batches).TrimEnd());
            Assert.Contains("Recorded for 2: complete False, undone True, error: none", undo.Out);
            Assert.True(ReadBack(2).OptimizationUndone);
        }

        [Fact]
        public void AHeapIsRebuiltThroughItsTableWithEveryNameQuoted()
        {
            var run = Run("Optimize", 3);

            Assert.Equal(0, run.Code);
            // An empty IndexName selects ALTER TABLE instead of ALTER INDEX, and the ']' in
            // Order]Lines is doubled inside the brackets.
            Assert.EndsWith("\nALTER TABLE [Sales].[dbo].[Order]]Lines] REBUILD WITH (DATA_COMPRESSION = PAGE);", Assert.Single(run.Batches).TrimEnd());
        }

        [Fact]
        public void ARunAfterACancelledOneAppliesEveryRecommendationOfTheEngine()
        {
            // The command gives the engine one recommendation; the engine takes a list, as here.
            AnalysisResults results = AnalysisResults.LoadFile(_file);
            string log = Path.Combine(_folder, "engine.log");
            List<int> ended = new List<int>();
            using (StandInServer server = new StandInServer(AnalyzeTests.DataFolder("Optimize"), log))
            {
                OptimizationConfiguration config = new OptimizationConfiguration { ConnectionInfo = new SqlConnectionInfo { InstanceName = server.DataSource, UserName = "sa", Password = AnalyzeTests.Password } };
                // Only end-of-step events are counted, each by the rank in its
                // RecommendationExecutionStatus; the list is shared with the test body under a
                // lock.
                config.StatusChanged += (id, status, data) =>
                {
                    if (status == OptimizationStatus.OptimizationEndStep) lock (ended) ended.Add(((RecommendationExecutionStatus)data).RankID);
                };
                OptimizationEngine engine = new OptimizationEngine(config, results.Recommendations.Where(r => r.RankID == 2 || r.RankID == 3));
                // Cancel is issued right after Run and Wait blocks until that run stops; Clear
                // then drops any steps that ended before the cancellation took effect.
                engine.Run();
                engine.Cancel();
                engine.Wait();
                lock (ended) ended.Clear();

                // The same engine runs again, and the assertion requires this run to end a step
                // for both ranks, in order 2 then 3.
                engine.Run();
                engine.Wait();
            }

            Assert.Equal(new[] { 2, 3 }, ended);
            string[] batches = File.ReadAllLines(log).Select(l => JsonDocument.Parse(l).RootElement)
                .Where(e => e.GetProperty("kind").GetString() == "batch").Select(e => e.GetProperty("text").GetString().TrimEnd()).ToArray();
            // The log holds batches from both runs, so only the last two are checked, in rank
            // order.
            Assert.EndsWith("ON [Sales].[dbo].[Orders] REBUILD WITH (DATA_COMPRESSION = PAGE);", batches[batches.Length - 2]);
            Assert.EndsWith("[Sales].[dbo].[Order]]Lines] REBUILD WITH (DATA_COMPRESSION = PAGE);", batches[batches.Length - 1]);
        }

        [Theory]
        [InlineData("Optimize", 1, "Recommendation 1 (CpuThemes) has no script to run.")]
        [InlineData("Undo", 9, "No recommendation 9.")]
        public void ARecommendationWithoutAScriptIsReportedAndNothingIsSent(string command, int n, string message)
        {
            // Both cases fail before any batch is sent: exit code 1, the message on stderr,
            // nothing on stdout.
            var run = Run(command, n);

            Assert.Equal(1, run.Code);
            Assert.Equal(message + "\n", run.Err);
            Assert.Equal("", run.Out);
            Assert.Empty(run.Batches);
        }

        [Theory]
        // The server refuses the batch: the recommendation's status carries the server's message.
        [InlineData(4, AnalyzeTests.Password, "OptimizationEndStep 4: Lock request time out period exceeded.",
            "Recorded for 4: complete True, undone False, error: Lock request time out period exceeded.")]
        // The engine cannot connect: the run reports an error and the recommendation stays as it was.
        [InlineData(2, "wrong", "OptimizationError -: Login failed for user 'sa'.", "Recorded for 2: complete False, undone False, error: none")]
        public void AFailureEndsInAnErrorStatusWithTheServersMessage(int n, string password, params string[] expected)
        {
            var run = Run("Optimize", n, password);

            Assert.Equal(1, run.Code);
            Assert.All(expected, line => Assert.Contains(line, run.Out));
            // A trailing "none" marks the login failure, which leaves no exception on the
            // recommendation; the refused batch stores the server's message.
            Assert.Equal(expected[1].EndsWith("none") ? null : "Lock request time out period exceeded.", ReadBack(n).OptimizationException?.Message);
        }
    }
}
