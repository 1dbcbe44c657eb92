using Melretro.BelreTor.AnalysisEngine.Snapshot.WMI;
using Melretro.BelreTor.Common.RealTime.GridData;
using SqlServerStandIn;
using Xunit;

namespace Melretro.BelreTor.Tests
{
    /// <summary>The RealTime command against the SQL Server stand-in: each real-time request once, and the network interfaces' rates.</summary>
    public class RealTimeTests
    {
        [Theory]
        // Every collector once: the WMI and SQL counters read at startup and again at shutdown give the rates.
        [InlineData("Full", "TotalPhysicalMemory: 25769803776", "ActiveNetworkCards: 1", "ProcessorUsagePercent: 70", "RetransmitPercent: 5",
            "LongestRunningTransactionInSeconds: 95", "Exception: The SELECT permission was denied on the object 'sysjobactivity'")]
        // The server's properties and a single processor sample: no processor usage, no installed memory from WMI.
        [InlineData("ServerPropertiesWaitStats", "ConfigurationSnapshot, WaitStatisticsSnapshot", "TotalPhysicalMemory: 17179869184",
            "AllowedProcessorCount: 2", "ProcessorUsagePercent: 0", "PageLifeExpectancy: 0")]
        [InlineData("WorkingAnalyze", "TotalPhysicalMemory: 0", "ProcessorUsagePercent: 70", "RetransmitPercent: 5",
            "AverageDiskQueueLengthHighName: D:", "PageLifeExpectancy: 250", "BlockingProcessCount: 2", "LongestRunningTransactionInSeconds: 0")]
        // No collector: only the version string read on connecting.
        [InlineData("ServerProperties", "SQLVersionString: Microsoft SQL Server 2016", "AllowedProcessorCount: 0", "PageLifeExpectancy: 0")]
        [InlineData("LongRunningJobs", "TotalPhysicalMemory: 0", "Exception: The SELECT permission was denied on the object 'sysjobactivity'")]
        public void EachRealTimeRequestRunsItsCollectorsOnce(string mode, params string[] expected)
        {
            using (StandInServer server = new StandInServer(AnalyzeTests.DataFolder("Analyze")))
            {
                var run = StartTests.Run("RealTime", mode, "--server", server.DataSource, "--user", "sa", "--password", AnalyzeTests.Password);

                Assert.Equal(0, run.Code);
                Assert.All(expected, line => Assert.Contains(line, run.Out));
                Assert.Equal(mode == "Full" || mode == "LongRunningJobs", run.Out.Contains("Exception:"));
            }
        }

        [Fact]
        public void NetworkRatesComeFromTwoSamplesOfEachInterface()
        {
            using (StandInServer server = new StandInServer(AnalyzeTests.DataFolder("RealTime")))
            {
                var run = StartTests.Run("RealTime", "network", "--server", server.DataSource, "--user", "sa", "--password", AnalyzeTests.Password);

                Assert.Equal(0, run.Code);
                // Two seconds apart: 250000 bytes received, 50000 sent; _Total is left out; Ethernet 3, new in the second sample, has no rate yet.
                Assert.Equal("Ethernet 1: received 125000 B/s, sent 25000 B/s, total 150000 B/s, bandwidth 1000000000 bit/s\n" +
                    "Ethernet 2: received 1000 B/s, sent 500 B/s, total 1500 B/s, bandwidth 100000000 bit/s\n" +
                    "Ethernet 3: received 0 B/s, sent 0 B/s, total 0 B/s, bandwidth 10000000 bit/s\n", run.Out);
            }
        }

        [Fact]
        public void EachLaterSampleRatesFromTheOneBefore()
        {
            RealTimeNetworkInterface row = new RealTimeNetworkInterface();
            foreach (int second in new[] { 0, 1, 2 })
            {
                WMIObjectProperties props = new WMIObjectProperties();
                props.AddProp("Timestamp_Sys100NS", (second * 10000000L).ToString());
                props.AddProp("Frequency_Sys100NS", "10000000");
                props.AddProp("BytesReceivedPersec", (second * second * 1000).ToString());
                row.SetProps(props);
            }

            // 1000 bytes at the second sample, 4000 a second later at the third.
            Assert.Equal(3000UL, row.BytesReceivedPersec);
        }

        [Fact]
        public void AnUnknownModeListsTheModesAndFails()
        {
            var run = StartTests.Run("RealTime", "NoSuchMode");

            Assert.Equal(1, run.Code);
            Assert.Contains("Modes: Network, Full, ServerPropertiesWaitStats", run.Err);
        }
    }
}
