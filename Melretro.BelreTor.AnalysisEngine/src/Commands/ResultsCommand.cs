/*
 * Dispatches on the first word, lowercased, and on the word count; a form with the wrong number of
 * words falls through to the usage line. Every action loads or changes saved results through
 * AnalysisResults. Any exception an action throws is printed with the words typed and sets exit
 * code 1 instead of ending the program. Listing groups the saved files per server. Showing prints
 * the categories, then the recommendations, filtered when asked, then the results' exceptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Melretro.BelreTor.Common.Recommendations;
using Microsoft.Test.CommandLineParsing;
using Wintellect.PowerCollections;

namespace Melretro.BelreTor.AnalysisEngine.Commands
{
    /// <summary>
    /// The saved analyses: with no argument lists them per server; <c>show file</c> prints one
    /// (<c>--filter Kind=value</c> keeps the recommendations of one application, category,
    /// database, login, description or workstation); <c>flag file n</c> flags recommendation n;
    /// <c>groom</c> deletes the analyses older than the history limit; <c>delete file</c> deletes
    /// one. A file is a path, or a name in the results folder.
    /// </summary>
    [DefaultProperty("Words")]
    internal class ResultsCommand : Command
    {
        public List<string> Words { get; } = new List<string>();

        public string Filter { get; set; }

        public override void Execute()
        {
            string action = Words.Count == 0 ? "list" : Words[0].ToLowerInvariant();
            try
            {
                // Only an empty argument list lists; typing "list" itself gives one word and so
                // ends at the usage line.
                if (action == "list" && Words.Count == 0)
                {
                    List();
                }
                else if (action == "show" && Words.Count == 2)
                {
                    Show(AnalysisResults.LoadFile(Words[1]));
                }
                else if (action == "flag" && Words.Count == 3)
                {
                    AnalysisResults results = AnalysisResults.LoadFile(Words[1]);
                    // A number that does not parse, or one that no recommendation has as its rank,
                    // throws here and is reported as refused.
                    IRecommendation r = results.Recommendations.First(x => x.RankID == int.Parse(Words[2]));
                    results.SetFlagged(r, true);
                    Console.WriteLine("Recommendation {0} flagged.", r.RankID);
                }
                else if (action == "groom" && Words.Count == 1)
                {
                    Console.WriteLine("{0} analysis results deleted.", AnalysisResults.GroomResults());
                }
                else if (action == "delete" && Words.Count == 2)
                {
                    // Path.Combine returns the second path unchanged when it is rooted, so an
                    // absolute path deletes that file and a bare name is looked up in the results
                    // folder.
                    AnalysisResults.DeleteAnalysisResults(Path.Combine(Common.CommonSettings.Default.GetAnalysisResultsFolder(), Words[1]));
                    Console.WriteLine("Deleted {0}.", Words[1]);
                }
                else
                {
                    Console.Error.WriteLine("Usage: Results [show file [--filter Kind=value] | flag file n | groom | delete file]");
                    Environment.ExitCode = 1;
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("{0} refused: {1}", string.Join(" ", Words), ex.Message);
                Environment.ExitCode = 1;
            }
        }

        private static void List()
        {
            // A null from the lookup is treated as no saved results, so nothing is printed.
            IDictionary<string, List<Pair<string, AnalysisResultsHeader>>> all = AnalysisResults.GetExistingResults() ?? new Dictionary<string, List<Pair<string, AnalysisResultsHeader>>>();
            // Servers print in key order and each server's files oldest first, by completion time.
            foreach (KeyValuePair<string, List<Pair<string, AnalysisResultsHeader>>> server in all.OrderBy(s => s.Key))
            {
                Console.WriteLine(server.Key);
                foreach (Pair<string, AnalysisResultsHeader> saved in server.Value.OrderBy(f => f.Second.AnalysisCompleteTime))
                {
                    Console.WriteLine("  {0}  {1:u}", Path.GetFileName(saved.First), saved.Second.AnalysisCompleteTime);
                }
            }
        }

        private void Show(AnalysisResults results)
        {
            Console.WriteLine("{0}: analysed {1:u} to {2:u}, server state {3}", results.InstanceName, results.StartTime, results.CompleteTime, results.ServerState);
            foreach (CategoryInfo category in results.CategoryInfo)
            {
                Console.WriteLine("Category {0}: {1} recommendation(s)", category.Name, category.RecommendationCount);
            }
            IList<IRecommendation> recommendations = results.Recommendations;
            if (Filter != null)
            {
                // Only the first '=' splits: "Description=a=b" gives the kind Description and the
                // value "a=b", and a filter without '=' passes null as the value.
                string[] filter = Filter.Split(new[] { '=' }, 2);
                // The kind is matched to the enum ignoring case; an unknown kind throws and ends
                // in the refused message.
                recommendations = results.GetFilterRecommendations((FilterAnalysisResults)Enum.Parse(typeof(FilterAnalysisResults), filter[0], true), filter.Length > 1 ? filter[1] : null);
            }
            foreach (IRecommendation r in recommendations)
            {
                Console.WriteLine("{0}. {1}{2} [{3}] {4}", r.RankID, r.ID, results.IsFlagged(r) ? " (flagged)" : string.Empty, r.Category, r.FindingText);
            }
            // The exceptions are printed whatever the filter keeps.
            foreach (Exception ex in results.Exceptions)
            {
                Console.WriteLine("Exception: {0}", ex.Message);
            }
        }
    }
}
