using System;
using System.Collections.Generic;
using System.Linq;
using Melretro.BelreTor.AnalysisEngine.Snapshot;
using Melretro.BelreTor.Common.Recommendations;
using Melretro.BelreTor.Common.Values;
using Wintellect.PowerCollections;

namespace Melretro.BelreTor.AnalysisEngine.Commands
{
    /// <summary>
    /// Analyzes a server: collects snapshots of it over <c>--minutes</c>, prints what the
    /// collection found of the server and its metrics, analyzes the snapshot, and saves and prints
    /// the results: each recommendation, every exception and the server's state.
    /// </summary>
    internal class AnalyzeCommand : ServerCommand
    {
        public double Minutes { get; set; } = 1;

        public override void Execute()
        {
            DateTime start = DateTime.Now;
            Progress progress = new Progress();
            progress.ProgressChanged += status => Console.WriteLine("Progress {0}% {1}", ((Pair<int, string>)status).First, ((Pair<int, string>)status).Second);
            progress.SetMonitoringTime(TimeSpan.FromMinutes(Minutes));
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

                SnapshotAnalyzer analyzer = new SnapshotAnalyzer();
                List<Exception> exceptions = collector.GetExceptions().ToList();
                try
                {
                    analyzer.Analyze(collector, progress);
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
                progress.SetComplete();
                List<IRecommendation> recommendations = analyzer.GetRecommendations().ToList();
                exceptions.AddRange(analyzer.GetExceptions());
                // The engine numbers the recommendations: a recommendation's rank is its place.
                for (int i = 0; i < recommendations.Count; i++)
                {
                    ((Recommendation)recommendations[i]).RankID = i + 1;
                }
                AnalysisResults results = new AnalysisResults(options.ConnectionInfo.InstanceName, start, DateTime.Now, recommendations, exceptions,
                    new AnalysisValues { SnapshotMetrics = collector.Metrics, RanSnapshotAnalysis = true });
                string file = results.Save();

                foreach (IRecommendation r in recommendations)
                {
                    Console.WriteLine("{0}. {1} [{2}] {3}", r.RankID, r.ID, r.Category, r.FindingText);
                }
                foreach (Exception ex in exceptions)
                {
                    Console.WriteLine("Exception: {0}{1}", ex.Message, ex.InnerException == null ? string.Empty : " (" + ex.InnerException.Message + ")");
                }
                Console.WriteLine("Server state: {0}", results.ServerState);
                Console.WriteLine("Saved: {0}", file);
            }
        }
    }
}
