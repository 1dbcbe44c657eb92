using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Melretro.BelreTor.AnalysisEngine.Engine;
using Melretro.BelreTor.Common.Audit;
using Melretro.BelreTor.Common.Configuration;
using Melretro.BelreTor.Common.Recommendations;
using Melretro.BelreTor.Common.Services;

namespace Melretro.BelreTor.AnalysisEngine.Commands
{
    /// <summary>
    /// Runs the fix of one recommendation of a saved analysis on the server: <c>Optimize file n</c>
    /// (the file absolute or relative to the results folder, n the recommendation's number in the
    /// list Analyze printed). Prints each status event of the optimization engine and the outcome
    /// recorded in the results' state.
    /// </summary>
    [DefaultProperty("Words")]
    internal class OptimizeCommand : ServerCommand
    {
        /// <summary>
        /// The saved analysis and the recommendation's number.
        /// </summary>
        public List<string> Words { get; } = new List<string>();

        /// <summary>
        /// True to run the recommendation's undo script instead of its fix.
        /// </summary>
        protected virtual bool Undo
        {
            get { return false; }
        }

        public override void Execute()
        {
            int number;
            if (Words.Count != 2 || !int.TryParse(Words[1], out number))
            {
                Console.Error.WriteLine("Usage: {0} <file> <n> --server host[,port] --user U --password P", Name);
                Environment.ExitCode = 1;
                return;
            }
            AnalysisResults results = AnalysisResults.LoadFile(Words[0]);
            IRecommendation r = results.Recommendations.FirstOrDefault(x => x.RankID == number);
            if (r == null || !(Undo ? r.IsUndoScriptGeneratorProvider : r.IsScriptGeneratorProvider))
            {
                Console.Error.WriteLine(r == null ? "No recommendation {0}." : "Recommendation {0} ({1}) has no script to run.", number, r == null ? null : r.ID);
                Environment.ExitCode = 1;
                return;
            }

            bool failed = false;
            OptimizationConfiguration config = new OptimizationConfiguration { ConnectionInfo = GetConnectionInfo(), Undoflag = Undo };
            config.StatusChanged += (requestId, status, data) =>
            {
                failed |= status == OptimizationStatus.OptimizationError;
                RecommendationExecutionStatus res = data as RecommendationExecutionStatus;
                Console.WriteLine("{0} {1}: {2}", status, res == null ? "-" : res.RankID.ToString(), res == null ? Message(data as Exception) ?? data : Message(res));
                if (res != null && status != OptimizationStatus.OptimizationBeginStep)
                {
                    results.OptimizationUpdate(res);
                }
            };
            IOptimizationEngine engine = new OptimizationEngine(config, new[] { r });
            engine.Run();
            engine.Wait();

            RecommendationExecutionStatus outcome = results.GetExecutionStatus(r);
            Console.WriteLine("Recorded for {0}: complete {1}, undone {2}, error: {3}", outcome.RankID, outcome.OptimizationComplete, outcome.OptimizationUndone, Message(outcome) ?? "none");
            if (failed || Message(outcome) != null)
            {
                Environment.ExitCode = 1;
            }
        }

        private static string Message(RecommendationExecutionStatus res)
        {
            return Message(res.OptimizationException ?? res.UndoOptimizationException);
        }

        private static string Message(Exception ex)
        {
            return ex == null ? null : ex.Message;
        }
    }

    /// <summary>
    /// Runs the undo of one recommendation of a saved analysis on the server: <c>Undo file n</c>, as
    /// <see cref="OptimizeCommand"/> runs its fix.
    /// </summary>
    internal class UndoCommand : OptimizeCommand
    {
        protected override bool Undo
        {
            get { return true; }
        }
    }
}
