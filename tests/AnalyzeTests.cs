/*
 * Tests the Analyze command end to end through StartTests.Run, with a StandInServer answering from
 * folders under Data, and also drives its parts directly: SnapshotCollector with SnapshotAnalyzer
 * at threshold edges, single SqlCollectors over two samples, and the wait statistics difference.
 * xUnit creates a new AnalyzeTests for each test, so the constructor and Dispose give each test
 * its own AnalysisResultsFolder and restore the process-wide setting afterwards. Password and
 * DataFolder are internal because AmazonTests reuses them for its own runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Melretro.BelreTor.AnalysisEngine;
using Melretro.BelreTor.AnalysisEngine.Snapshot;
using Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors;
using Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors.CloudCollectors;
using Melretro.BelreTor.AnalysisEngine.Snapshot.SQL;
using Melretro.BelreTor.Common;
using Melretro.BelreTor.Common.Configuration;
using Melretro.BelreTor.Common.Recommendations;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.State;
using SqlServerStandIn;
using Xunit;

namespace Melretro.BelreTor.Tests
{
    /// <summary>The Analyze command against the SQL Server stand-in, and the rules its collection and analysis rest on.</summary>
    public class AnalyzeTests : IDisposable
    {
        internal const string Password = "Sample-Passw0rd";

        /// <summary>
        /// Unique per test instance, and deleted with everything in it by Dispose.
        /// </summary>
        private readonly string _results = Path.Combine(Path.GetTempPath(), "analyze-test-" + Guid.NewGuid().ToString("N"));
        private readonly string _oldResults = CommonSettings.Default.AnalysisResultsFolder;

        public AnalyzeTests()
        {
            CommonSettings.Default.AnalysisResultsFolder = _results;
        }

        public void Dispose()
        {
            CommonSettings.Default.AnalysisResultsFolder = _oldResults;
            if (Directory.Exists(_results))
            {
                Directory.Delete(_results, true);
            }
        }

        /// <summary>
        /// Resolved under AppContext.BaseDirectory, so the data is read from the build output
        /// folder, not from the source tree.
        /// </summary>
        internal static string DataFolder(string name)
        {
            return Path.Combine(AppContext.BaseDirectory, "Data", name);
        }

        [Fact]
        public void AnalyzeCollectsAnalyzesAndSavesTheServer()
        {
            using (StandInServer server = new StandInServer(DataFolder("Analyze")))
            {
                // Long enough for the 30-second collectors to take their closing sample.
                var run = StartTests.Run("Analyze", "--server", server.DataSource, "--user", "sa", "--password", Password, "--minutes", "0.6");

                Assert.Equal(0, run.Code);
                // Substring checks, so the lines may appear anywhere in the output; only the
                // numbers in front of the recommendations fix their ranks. The wait shares come
                // from 35000 ms: 30000 gives 85.7%, 4000 gives 11.4% and 1000 gives 2.9%.
                foreach (string line in new[]
                {
                    "ActiveNetworkCards: 1", "TotalNetworkBandwidth: 1000000000", "AllowedProcessorCount: 2",
                    "TotalMaxClockSpeed: 4800", "TotalNumberOfLogicalProcessors: 8", "TotalPhysicalMemory: 25769803776",
                    "MaxServerMemory: 12288", "WindowsVersion: 10.0 (14393)",
                    "ProcessorUsagePercent: 70", "ProcessorUsagePercentHigh: 80", "RetransmitPercent: 5",
                    "AverageDiskQueueLength: 3", "AverageDiskQueueLengthHigh: 5", "AverageDiskQueueLengthHighName: D:",
                    "PageLifeExpectancy: 250", "BlockingProcessCount: 2", "LongestBlockingTimeInSeconds: 12",
                    "LongestRunningTransactionInSeconds: 95",
                    "1. MemoryPageLifeExpectancyLow [Memory] Page life expectancy is 250 seconds",
                    "2. MemoryGrantsPending [Memory] On average 1 queries",
                    "3. ProcessorUsageHigh [Processor] The processors were 70% busy on average (the busiest one 80%)",
                    "4. NetworkRetransmitsHigh [Network] 5% of the TCP segments",
                    // XE_TIMER_EVENT waited most, but is excluded: of the rest, 30000 of 35000 ms.
                    "5. WaitStatsTopWait [Waits] PAGEIOLATCH_SH (I/O) took 85.7% of the wait time",
                    "6. WaitStatsTopWait [Waits] WRITELOG (Transaction Log) took 11.4%",
                    "7. WaitStatsTopWait [Waits] CXPACKET (Other) took 2.9%",
                    "8. CpuMultipleInstances [Processor] 2 SQL Server instances",
                    "9. CpuThemes [Processor]",
                    "10. PageCompression [I/O] Index IX_Orders_Date of Sales.dbo.Orders takes 819200 KB and would take 307200 KB",
                    "Exception: The SELECT permission was denied on the object 'sysjobactivity'",
                    "Database objects: FragmentedIndexesSnapshot Sales 2",
                    "Server state: Severe"
                })
                {
                    Assert.Contains(line, run.Out);
                }
                // The excluded wait must not appear anywhere in the output, not even below the top
                // three.
                Assert.DoesNotContain("XE_TIMER_EVENT", run.Out);
                // A finished run ends at 100%, and is not reported as cancelled.
                Assert.Contains("Progress 100%", run.Out);
                Assert.DoesNotContain("Cancelled by user", run.Out);
                // The per-test folder must hold exactly one saved .sdr file; Single throws if the
                // run saved none or several.
                AnalysisResults saved = AnalysisResults.LoadFile(Directory.GetFiles(_results, "*.sdr").Single());
                Assert.Equal(10, saved.RecommendationCount);
                Assert.Equal(ServerState.Severe, saved.ServerState);
                // The loaded file carries the same page life expectancy that was printed, so the
                // saved metrics round-trip as an unsigned value.
                Assert.Equal(250UL, saved.AnalysisValues.SnapshotMetrics.PageLifeExpectancy);
            }
        }

        [Fact]
        public void AQuietAzureServerIsAnalyzedWithoutWmiThroughMasterAndGivesNoFindings()
        {
            // StandInServer writes the requests it receives to this file; it is read only after
            // the server is disposed.
            string log = Path.GetTempFileName();
            using (StandInServer server = new StandInServer(DataFolder("Analyze"), log))
            {
                // A host name under database.windows.net marks the server as Azure SQL Database,
                // which the @azure parameter of every logged request confirms below.
                var run = StartTests.Run("Analyze", "--server", "standin.database.windows.net," + server.Port, "--user", "sa", "--password", Password, "--minutes", "0.02");

                Assert.Equal(0, run.Code);
                Assert.Contains("PageLifeExpectancy: 900", run.Out);
                Assert.Contains("Server state: Good", run.Out);
                Assert.DoesNotContain("ProcessorUsageHigh", run.Out);
                Assert.DoesNotContain("Cpu", run.Out);
                Assert.DoesNotContain("PageCompression", run.Out);
            }
            // Keeps only logged requests that carry an @azure parameter, that is the collector
            // batches.
            string[] requests = File.ReadAllLines(log).Where(l => l.Contains("\"@azure\"")).ToArray();
            File.Delete(log);
            Assert.Contains(requests, r => r.Contains("AS SQLServerServiceAccount"));
            // Every such batch is sent with @azure 1, @aws 0 and @dbname master.
            Assert.All(requests, r => Assert.Contains("\"@azure\":\"1\",\"@aws\":\"0\",\"@dbname\":\"master\"", r));
            // Neither a WMI namespace nor sys.master_files is asked for on Azure.
            Assert.DoesNotContain(requests, r => r.Contains("@wmiNamespace") || r.Contains("FROM sys.master_files"));
        }

        /// <summary>
        /// Each analyzer's threshold, as AnalysisResults scores the server state: just below it no
        /// finding, at it the finding (CPU 49/50%, retransmits 3.9/4%, disk queue 9.9/10, page
        /// life expectancy 300/299 s, blocking 30/31 s, an open transaction 3600/3601 s).
        /// </summary>
        [Theory]
        [InlineData("Below", new string[0])]
        [InlineData("At", new[] { "BlockingLong", "DiskQueueLengthHigh", "MemoryPageLifeExpectancyLow", "NetworkRetransmitsHigh", "OpenTransactionLong", "ProcessorUsageHigh" })]
        public void AnalyzersFindAtTheirThresholds(string edge, string[] findings)
        {
            // Edges/Below holds values just under each threshold and Edges/At values at it, as the
            // summary above lists.
            using (StandInServer server = new StandInServer(DataFolder(Path.Combine("Edges", edge))))
            using (SnapshotCollector collector = new SnapshotCollector())
            {
                SnapshotCollectorOptions options = new SnapshotCollectorOptions(new AnalysisState())
                {
                    ConnectionInfo = new SqlConnectionInfo { InstanceName = server.DataSource, UserName = "sa", Password = Password },
                    IsRealTime = true
                };
                // Start collects the samples; Analyze then reads them from the same collector
                // object.
                collector.Start(options);
                SnapshotAnalyzer analyzer = new SnapshotAnalyzer();
                analyzer.Analyze(collector, new Progress());

                // Findings whose ID starts with WaitStats are left out of the comparison, and the
                // rest are sorted so they line up with the alphabetical InlineData array; an empty
                // array means no finding at all.
                Assert.Equal(findings, analyzer.GetRecommendations().Select(r => r.ID).Where(id => !id.StartsWith("WaitStats")).OrderBy(id => id));
            }
        }

        [Fact]
        public void CollectorRulesAcrossSamples()
        {
            using (StandInServer server = new StandInServer(DataFolder("Rules")))
            {
                SqlConnectionInfo info = new SqlConnectionInfo { InstanceName = server.DataSource, UserName = "sa", Password = Password };
                using (var conn = SQLHelper.GetConnection(info))
                {
                    CollectorState state = new CollectorState(conn) { ConnectionInfo = info };
                    ServerVersion ver = info.GetProductVersion(conn);
                    // Each collector is built for the server's version; one Run(state) call takes
                    // one sample, so the two loops below give two samples.
                    var cpu = new WMIPerfOSProcessorCollector(ver, 0, 0) { ConnectionInfo = info };
                    var blocking = new BlockingProcessCollector(ver, 0, 0) { ConnectionInfo = info };
                    var jobs = new LongRunningJobsCollector(ver, 0, 0) { ConnectionInfo = info };
                    var config = new ServerConfigurationCollector(ver, 0, 0) { ConnectionInfo = info };
                    var files = new DatabaseInfoSnapshotCollector(ver, 0, 0) { ConnectionInfo = info };
                    var collectors = new SqlCollector[] { cpu, blocking, jobs, config, files };

                    foreach (var c in collectors) c.Run(state);
                    // One sample gives no processor time yet.
                    Assert.Equal(0, cpu.GetAvgCpu(0));

                    foreach (var c in collectors) c.Run(state);
                    // Processors 0 and 2 (mask 101) are 80% and 40% busy; all four average 42.5%.
                    Assert.Equal(60, cpu.GetAvgCpu(0x5));
                    Assert.Equal(2, cpu.GetProcessorCount(0x5));
                    // A mask of 0 counts all four processors.
                    Assert.Equal(4, cpu.GetProcessorCount(0));
                    // GetAvgCpu returns a whole number: the 42.5 average of all four comes back as
                    // 43.
                    Assert.Equal(43, cpu.GetAvgCpu(0));
                    // The busiest single processor over the samples.
                    Assert.Equal(80, cpu.GetAvgCpuHigh());
                    // A blocker seen again keeps its longest wait: 61 rose to 9000 ms, 62 stays at 7000 ms.
                    Assert.Equal(new long[] { 9000, 7000 }, blocking.BlockingProcesses.Select(b => b.BlockedWait).OrderByDescending(w => w));
                    // The snapshot table keeps both samples, each of its five rows filled.
                    Assert.Equal(new[] { "_Total", "0", "1", "2", "3", "_Total", "0", "1", "2", "3" },
                        ((WmiPerfOSProcessorSnapshot)cpu.Snapshots[0]).WmiPerfOSProcessor.Rows.Cast<DataRow>().Select(r => r["Name"].ToString()));
                    // Each sample of the jobs keeps its own table: two jobs, then one.
                    Assert.Equal(new[] { 2, 1 }, jobs.Snapshots.Select(j => ((LongRunningJobSnapshot)j).LongRunningJob.Rows.Count));
                    // A second reading of the same logins, compatibility levels and database files replaces the first.
                    Assert.Equal(new[] { "app" }, config.VulnerableLogins.Select(l => l.First));
                    // After two readings one database entry remains, not two.
                    Assert.Single(files.Find(d => true));
                    // Both samples ran without any collector recording an exception.
                    Assert.DoesNotContain(collectors, c => c.HasException);
                    // ClassName gives each collector's own class name.
                    Assert.Equal(new[] { "RDSInstanceDiskLatencyCollector", "RDSInstanceStorageFreeCollector" },
                        new BaseCollector[] { new RDSInstanceDiskLatencyCollector(ver, 0, 0), new RDSInstanceStorageFreeCollector(ver, 0, 0) }.Select(c => c.ClassName));
                }
            }
        }

        [Fact]
        public void WaitStatisticsDifferenceKeepsWhatWaitedBetweenTheReadings()
        {
            // Two cumulative readings taken a minute apart.
            WaitStatsSnapshots readings = new WaitStatsSnapshots
            {
                new WaitStats(DateTime.Today, new List<WaitInfo>
                {
                    new WaitInfo { Type = "PAGEIOLATCH_SH", Time = 1000, SignalTime = 10 },
                    new WaitInfo { Type = "CXPACKET", Time = 9000, SignalTime = 900 },
                    new WaitInfo { Type = "LCK_M_X", Time = 500, SignalTime = 5 }
                }),
                new WaitStats(DateTime.Today.AddMinutes(1), new List<WaitInfo>
                {
                    new WaitInfo { Type = "PAGEIOLATCH_SH", Time = 4000, SignalTime = 40 },
                    // cleared in between: counts from 0 again
                    new WaitInfo { Type = "CXPACKET", Time = 2000, SignalTime = 200 },
                    new WaitInfo { Type = "LCK_M_X", Time = 500, SignalTime = 5 },
                    new WaitInfo { Type = "WRITELOG", Time = 700, SignalTime = 7 }
                })
            };

            // PAGEIOLATCH_SH gives 4000 - 1000 = 3000. CXPACKET fell from 9000 to 2000, so its
            // second value, 2000, is taken as is. LCK_M_X did not change, so it adds nothing, and
            // WRITELOG appears first in the second reading, giving 700.
            WaitStats difference = readings.GetDifference();

            // Ordered by time, largest first; Top(5) yields only three because no other type
            // waited between the readings.
            Assert.Equal(new[] { "PAGEIOLATCH_SH 3000", "CXPACKET 2000", "WRITELOG 700" }, difference.Top(5).Select(w => w.Type + " " + w.Time));
            // 3000 + 2000 + 700 = 5700.
            Assert.Equal(5700UL, difference.TotalWaitTime);
            // With true, the lower-case "pageiolatch" and the fragment "WRITE" both match, and
            // their times add up: 3000 + 700 = 3700.
            Assert.Equal(3700UL, difference.GetWaitInfo(new[] { "pageiolatch", "WRITE" }, true).Time);
            // Even the exact type gives null with false, because LCK_M_X waited nothing between
            // the readings.
            Assert.Null(difference.GetWaitInfo(new[] { "LCK_M_X" }, false));
        }
    }
}
