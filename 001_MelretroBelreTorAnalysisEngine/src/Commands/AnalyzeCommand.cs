using System;
using Melretro.BelreTor.AnalysisEngine.Snapshot;

namespace Melretro.BelreTor.AnalysisEngine.Commands
{
    /// <summary>
    /// Analyzes a server: collects snapshots of it over <c>--minutes</c> and prints what the
    /// collection found of the server, its metrics and the collectors' exceptions.
    /// </summary>
    internal class AnalyzeCommand : ServerCommand
    {
        public double Minutes { get; set; } = 1;

        public override void Execute()
        {
            SnapshotCollectorOptions options = new SnapshotCollectorOptions(GetPrintingState())
            {
                ConnectionInfo = GetConnectionInfo(),
                TotalMinutes = Minutes
            };
            using (SnapshotCollector collector = new SnapshotCollector())
            {
                collector.Start(options);
                PrintMembers("Server values:", collector.Current);
                PrintMembers("Metrics:", collector.Metrics);
                foreach (Exception ex in collector.GetExceptions())
                {
                    Console.WriteLine("Exception: {0}{1}", ex.Message, ex.InnerException == null ? string.Empty : " (" + ex.InnerException.Message + ")");
                }
            }
        }
    }
}
