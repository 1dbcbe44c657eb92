using System;
using System.Collections.Generic;
using System.Linq;
using Melretro.BelreTor.AnalysisEngine.DBObject;
using Melretro.BelreTor.AnalysisEngine.Snapshot;
using Melretro.BelreTor.Common.Recommendations;
using Melretro.BelreTor.Common.Values;
using Wintellect.PowerCollections;

namespace Melretro.BelreTor.AnalysisEngine.Commands
{
    /// <summary>
    /// Analyzes a server: collects snapshots of it over <c>--minutes</c>, prints what the
    /// collection found of the server and its metrics, analyzes the snapshot, analyzes the objects
    /// of every database and prints what each rule found, and saves and prints the results: each
    /// recommendation, every exception and the server's state.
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
            var state = GetPrintingState();
            SnapshotCollectorOptions options = new SnapshotCollectorOptions(state)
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
                List<IRecommendation> recommendations = analyzer.GetRecommendations().ToList();
                exceptions.AddRange(analyzer.GetExceptions());

                // The database object analysis changes the connection info it is given.
                DBObjectAnalyzer dbo = new DBObjectAnalyzer();
                dbo.Analyze(new DBObjectAnalyzerOptions(state) { ConnectionInfo = GetConnectionInfo() }, progress);
                progress.SetComplete();
                foreach (var snapshot in dbo.GetSnapshots())
                {
                    Console.WriteLine("Database objects: {0} {1} {2}", snapshot.GetType().Name, snapshot.DatabaseName, snapshot.RowCount);
                }
                recommendations.AddRange(dbo.GetRecommendations());
                exceptions.AddRange(dbo.GetExceptions());
                // The engine numbers the recommendations: a recommendation's rank is its place.
                for (int i = 0; i < recommendations.Count; i++)
                {
                    ((Recommendation)recommendations[i]).RankID = i + 1;
                }
                AnalysisResults results = new AnalysisResults(options.ConnectionInfo.InstanceName, start, DateTime.Now, recommendations, exceptions,
                    new AnalysisValues { SnapshotMetrics = collector.Metrics, RanSnapshotAnalysis = true, RanDBObjectAnalysis = true });
                string file = results.Save();

                foreach (IRecommendation r in recommendations)
                {
                    Console.WriteLine("{0}. {1} [{2}] {3}", r.RankID, r.ID, r.Category, r.FindingText);
                }
                PrintExceptions(exceptions);
                Console.WriteLine("Server state: {0}", results.ServerState);
                Console.WriteLine("Saved: {0}", file);
            }
        }
    }
}
