/*
 * Tests of the Results command, each run through StartTests.Run against analyses saved into a temp
 * folder that is unique to the test instance. The constructor points the process-wide
 * CommonSettings results folder at that folder. Dispose restores both the folder and the history
 * limit, then deletes the folder. Save writes an analysis and returns its path, which the tests
 * pass back to the command either whole or as a bare file name. The main test runs its steps in
 * order: list, show, filter, flag, groom and delete, with each step building on the files left by
 * the one before.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melretro.BelreTor.Common;
using Melretro.BelreTor.Common.Recommendations;
using Melretro.BelreTor.Common.Values;
using Xunit;

namespace Melretro.BelreTor.Tests
{
    /// <summary>The Results command on analyses saved into a temp results folder.</summary>
    public class ResultsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own GUID-named folder
        /// and sees no files from another test.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "results-test-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Both settings are captured before the constructor or a test changes them. These are
        /// shared static settings, which is why StartTests disables parallel test runs.
        /// </summary>
        private readonly string _oldFolder = CommonSettings.Default.AnalysisResultsFolder;
        private readonly int _oldLimit = CommonSettings.Default.AnalysisResultsHistoryLimitInDays;

        public ResultsTests()
        {
            CommonSettings.Default.AnalysisResultsFolder = _folder;
        }

        public void Dispose()
        {
            CommonSettings.Default.AnalysisResultsFolder = _oldFolder;
            CommonSettings.Default.AnalysisResultsHistoryLimitInDays = _oldLimit;
            // Directory.Delete with true removes the folder recursively, including the .sds state
            // files that flagging leaves beside the results.
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        /// <summary>
        /// The recommendations are ranked 1, 2, … in argument order, and those ranks are the
        /// numbers that show prints and that flag takes. The run starts five minutes before it
        /// completes and always carries one collector exception.
        /// </summary>
        private static string Save(string server, DateTime completed, params Recommendation[] recommendations)
        {
            for (int i = 0; i < recommendations.Length; i++)
            {
                recommendations[i].RankID = i + 1;
            }
            return new AnalysisResults(server, completed.AddMinutes(-5), completed, recommendations.ToList<IRecommendation>(), new List<Exception> { new Exception("A collector failed.") },
                new AnalysisValues { RanSnapshotAnalysis = true, SnapshotMetrics = new SnapshotMetrics { PageLifeExpectancy = 250 } }).Save();
        }

        [Fact]
        public void ResultsListsShowsFiltersFlagsGroomsAndDeletesSavedAnalyses()
        {
            // This analysis is ten days old, so with the five-day limit set below, groom deletes
            // it while the analyses from today survive.
            string old = Save("SRV1", DateTime.Now.AddDays(-10), new Recommendation(RecommendationType.Deadlocks, 3) { Category = "Deadlocks" });
            string recent = Save("SRV1", DateTime.Now,
                new PageCompressionRecommendation { DatabaseName = "Sales", SchemaName = "dbo", TableName = "Orders", IndexName = "IX_Orders_Date", CurrentSizeKB = 800, CompressedSizeKB = 300 },
                new Recommendation(RecommendationType.MemoryPageLifeExpectancyLow, 250) { Category = "Memory" });
            string other = Save("SRV2", DateTime.Now, new Recommendation(RecommendationType.ProcessorUsageHigh, 80, 95) { Category = "Processor" });

            string list = StartTests.Run("Results").Out;
            // The listing must give SRV1, then old before recent, then SRV2 with its file. Dots
            // are escaped because file names would otherwise act as regex wildcards, and \s+ spans
            // the line breaks between entries.
            Assert.Matches(@"SRV1\s+" + Path.GetFileName(old).Replace(".", @"\.") + @".*\s+" + Path.GetFileName(recent).Replace(".", @"\.") + @".*\s+SRV2\s+" + Path.GetFileName(other).Replace(".", @"\."), list);

            string shown = StartTests.Run("Results", "show", Path.GetFileName(recent)).Out;
            Assert.Contains("SRV1: analysed", shown);
            Assert.Contains("server state Severe", shown);
            Assert.Contains("1. PageCompression [I/O] Index IX_Orders_Date of Sales.dbo.Orders takes 800 KB and would take 300 KB", shown);
            Assert.Contains("2. MemoryPageLifeExpectancyLow [Memory] Page life expectancy is 250 seconds", shown);
            Assert.Contains("Exception: A collector failed.", shown);

            // Show accepts the full path here and a bare name above. The lowercase "sales" still
            // matches database Sales, and the memory recommendation, which names no database, is
            // dropped.
            string byDatabase = StartTests.Run("Results", "show", recent, "--filter", "Databases=sales").Out;
            Assert.Contains("1. PageCompression", byDatabase);
            Assert.DoesNotContain("2. Memory", byDatabase);
            string byCategory = StartTests.Run("Results", "show", recent, "--filter", "Categories=Memory").Out;
            Assert.DoesNotContain("1. PageCompression", byCategory);
            Assert.Contains("2. MemoryPageLifeExpectancyLow [Memory]", byCategory);

            // A flag set by one run is read back by the next, from the state file beside the results.
            Assert.Contains("Recommendation 2 flagged.", StartTests.Run("Results", "flag", recent, "2").Out);
            Assert.Contains("2. MemoryPageLifeExpectancyLow (flagged)", StartTests.Run("Results", "show", recent).Out);
            // Flagging the old analysis creates its .sds file, so groom must remove that file as
            // well as the result.
            StartTests.Run("Results", "flag", old, "1");
            Assert.True(File.Exists(Path.ChangeExtension(old, ".sds")));

            CommonSettings.Default.AnalysisResultsHistoryLimitInDays = 5;
            // With a limit of 5 days, only the 10-day-old analysis is outside the limit, so the
            // count is 1.
            Assert.Contains("1 analysis results deleted.", StartTests.Run("Results", "groom").Out);
            Assert.False(File.Exists(old) || File.Exists(Path.ChangeExtension(old, ".sds")));
            Assert.True(File.Exists(recent) && File.Exists(Path.ChangeExtension(recent, ".sds")));

            // Deleting recent removes its .sds too, and the SRV2 analysis stays.
            StartTests.Run("Results", "delete", Path.GetFileName(recent));
            Assert.False(File.Exists(recent) || File.Exists(Path.ChangeExtension(recent, ".sds")));
            Assert.True(File.Exists(other));
        }

        [Fact]
        public void ADamagedFileIsRefused()
        {
            // Only the first half of a valid file is written under a new name. Show must then exit
            // with code 1 and report the refusal on error output.
            string good = Save("SRV1", DateTime.Now, new Recommendation(RecommendationType.Deadlocks, 1) { Category = "Deadlocks" });
            byte[] bytes = File.ReadAllBytes(good);
            File.WriteAllBytes(Path.Combine(_folder, "damaged.sdr"), bytes.Take(bytes.Length / 2).ToArray());

            var shown = StartTests.Run("Results", "show", "damaged.sdr");

            Assert.Equal(1, shown.Code);
            Assert.Contains("show damaged.sdr refused", shown.Err);
        }
    }
}
