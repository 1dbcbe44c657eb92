/*
 * Chooses between a network sample and one real-time collection, from the single Mode word. A
 * collection builds real-time snapshot options for the parsed request, starts one collector and
 * prints what it gathered before the collector is disposed. The network sample opens one
 * connection, uses it both to read the server's product version and to sample, and prints each
 * interface row and the sampler's exceptions.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Linq;
using Melretro.BelreTor.AnalysisEngine.RealTime.Collectors;
using Melretro.BelreTor.AnalysisEngine.Snapshot;
using Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors;
using Melretro.BelreTor.Common.Configuration;
using Melretro.BelreTor.Common.RealTime.GridData;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;

namespace Melretro.BelreTor.AnalysisEngine.Commands
{
    /// <summary>
    /// Reads a server once, as the real-time views do. <c>RealTime mode</c> runs the collectors of
    /// one real-time request (Full, ServerPropertiesWaitStats, WorkingAnalyze, ServerProperties,
    /// LongRunningJobs) once each and prints the snapshots they took, what they found of the server,
    /// its metrics and the collectors' exceptions; <c>RealTime Network</c> samples the network
    /// interfaces of the server's machine twice and prints each one's rates.
    /// </summary>
    [DefaultProperty("Mode")]
    internal class RealTimeCommand : ServerCommand
    {
        public string Mode { get; set; }

        public override void Execute()
        {
            RealTimeRequest request;
            // Network is tested first and without regard to case, so it is never read as a request
            // name; a null Mode fails both tests and reaches the usage line.
            if (string.Equals(Mode, "Network", StringComparison.OrdinalIgnoreCase))
            {
                SampleNetwork();
            }
            else if (Enum.TryParse(Mode, true, out request))
            {
                // Parsing ignores case and also accepts a numeric string, so both "full" and a
                // number become a request.
                Collect(request);
            }
            else
            {
                // The list of modes is built from the enum's names, so it follows any change to
                // the requests.
                Console.Error.WriteLine("Modes: Network, " + string.Join(", ", Enum.GetNames(typeof(RealTimeRequest))));
                Environment.ExitCode = 1;
            }
        }

        private void Collect(RealTimeRequest request)
        {
            SnapshotCollectorOptions options = new SnapshotCollectorOptions(GetPrintingState())
            {
                ConnectionInfo = GetConnectionInfo(),
                IsRealTime = true,
                RealTime = request
            };
            using (SnapshotCollector collector = new SnapshotCollector())
            {
                collector.Start(options);
                // Snapshot type names are listed startup first, then interval, then shutdown.
                Console.WriteLine("Snapshots: {0}", string.Join(", ", collector.StartupSnapshots.Concat(collector.IntervalSnapshots)
                    .Concat(collector.ShutdownSnapshots).Select(s => s.GetType().Name)));
                PrintMembers("Server values:", collector.Current);
                PrintMembers("Metrics:", collector.Metrics);
                PrintExceptions(collector.GetExceptions());
            }
        }

        private void SampleNetwork()
        {
            SqlConnectionInfo info = GetConnectionInfo();
            using (SqlConnection conn = SQLHelper.GetConnection(info))
            {
                // The sampler is built for the product version read over the same connection it
                // then samples with.
                RealTimeNetworkInterfaceCollector collector = new RealTimeNetworkInterfaceCollector(info.GetProductVersion(conn)) { ConnectionInfo = info };
                collector.Sample(new CollectorState(conn) { ConnectionInfo = info });
                // Data that is null is treated as no rows, so only the exceptions are printed.
                foreach (RealTimeNetworkInterface row in collector.Data ?? Enumerable.Empty<RealTimeNetworkInterface>())
                {
                    Console.WriteLine("{0}: received {1} B/s, sent {2} B/s, total {3} B/s, bandwidth {4} bit/s",
                        row.Name, row.BytesReceivedPersec, row.BytesSentPersec, row.BytesTotalPersec, row.CurrentBandwidth);
                }
                PrintExceptions(collector.GetExceptions());
            }
        }
    }
}
