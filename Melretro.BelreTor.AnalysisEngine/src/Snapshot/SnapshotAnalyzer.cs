/*
 * Runs a fixed set of snapshot analyzers over data gathered by a SnapshotCollector, then adds a
 * few server-wide recommendations of its own, reporting step progress throughout. Analyze opens
 * one SQL connection from the collector's options and builds the analyzer list. It passes every
 * analyzer the same SnapshotCommonRecommendations object, and AnalyzeCommonRecommendations then
 * reads that object's flags to decide which of its own checks to run. Results live in each
 * analyzer and in this class's own lists, and GetRecommendations and GetExceptions merge them,
 * analyzer results first. Cancellation is checked through the collector and surfaces as an
 * OperationCanceledException.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.BelreTor.Common.Recommendations;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.State;
using Melretro.BelreTor.AnalysisEngine.Engine;
using Melretro.BelreTor.AnalysisEngine.Snapshot.Analyzers;
using Melretro.BelreTor.AnalysisEngine.Snapshot.SQL;
using Melretro.BelreTor.AnalysisEngine.Snapshot.WMI;
using Melretro.BelreTor.Common;
using BBS.TracerX;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot
{
    public class SnapshotAnalyzer
    {
        /// <summary>
        /// Static, so every instance of this class writes through the same named logger.
        /// </summary>
        static Logger _logX = Logger.GetLogger("SnapshotAnalyzer");

        // List of recommendation objects
        List<IRecommendation> _recommendations = new List<IRecommendation>();
        /// <summary>
        /// GetExceptions returns these after the exceptions collected by the analyzers.
        /// </summary>
        List<Exception> _exceptions = new List<Exception>();

        /// <summary>
        /// Nothing in this class catches the exception, so a cancellation ends the whole Analyze
        /// call with an OperationCanceledException.
        /// </summary>
        void CheckCancelled(SnapshotCollector sc)
        {
            if (sc.IsCancelled)
            {
                throw new OperationCanceledException();
            }
        }

        /// <summary>
        /// Stays null until Analyze runs, and each call replaces it; GetRecommendations and
        /// GetExceptions check for null before reading it.
        /// </summary>
        List<IAnalyzeSnapshot> _analyzers;

        /// <summary>
        /// Runs every analyzer, then the four common steps, all on one connection that is disposed
        /// when the run ends. An exception from any analyzer is not caught here, so it stops the
        /// remaining steps.
        /// </summary>
        internal void Analyze(SnapshotCollector sc, Progress progress)
        {
            using (_logX.DebugCall("SnapshotAnalyzer.Analyze()"))
            {
                CheckCancelled(sc);
                // The connection stays open through AnalyzeCommonRecommendations because the page
                // compression step runs its collector on it.
                using (var conn = SQLHelper.GetConnection(sc.Options.ConnectionInfo))
                {
                    // Analyzers set flags on this shared object, and AnalyzeCommonRecommendations
                    // reads those flags after the loop.
                    Snapshot.SnapshotCommonRecommendations common = new SnapshotCommonRecommendations();

                    // Clearing stops a repeated Analyze from piling up duplicates of this class's
                    // own recommendations. The analyzers are new instances on each run, so their
                    // lists start fresh.
                    _recommendations.Clear();
                    if (!sc.Options.ConnectionInfo.IsAzure)
                    {
                        SQLHelper.LogInstanceVersion(conn);
                    }

                    // The lazy iterator is copied into a list so that Count is known and the same
                    // instances are kept. Enumerating GetAnalyzers again would create new
                    // analyzers holding no results.
                    _analyzers = new List<IAnalyzeSnapshot>(GetAnalyzers(sc));

                    int i = 0;
                    // Example: with 11 analyzers this gives 15 steps, and on Azure or Amazon,
                    // where the deadlock analyzer is left out, 10 + 4 = 14.
                    int analysisStepCount = _analyzers.Count + 4; // last few constant steps here
                    progress.AddAnalysisWork(analysisStepCount);
                    // The first state update uses a 0–100 scale. The updates inside the loop use i
                    // out of analysisStepCount, and the final one reports 100 of 100.
                    sc.Options.UpdateState(AnalysisStateType.Running, "Starting performance counter analysis...", 0, 100);
                    foreach (var analyzer in _analyzers)
                    {
                        // The pre-increment numbers steps from 1, so with 15 steps the loop shows
                        // steps 1 to 11.
                        progress.SetStepName(string.Format("Analyzing snapshot data - step {0} of {1}", ++i, analysisStepCount));
                        sc.Options.UpdateState(AnalysisStateType.Running, analyzer.GetDescription(), i, analysisStepCount);
                        analyzer.Analyze(common, sc, conn);
                        progress.AnalysisWorkCompleted(1);
                    }

                    AnalyzeCommonRecommendations(common, sc, conn, progress);
                    // The four common steps are reported as completed all at once, matching the 4
                    // added to the work total.
                    progress.AnalysisWorkCompleted(4);
                    sc.Options.UpdateState(AnalysisStateType.Running, "Completed performance counter analysis.", 100, 100);
                }

            }
        }

        /// <summary>
        /// Runs four numbered steps after the analyzers, counting on from the analyzer count. With
        /// 11 analyzers they show as steps 12, 13, 14 and 15 of 15. Every step's name and state are
        /// reported even when its flag is false and no check runs.
        /// </summary>
        void AnalyzeCommonRecommendations(SnapshotCommonRecommendations common, SnapshotCollector sc, SqlConnection conn, Progress progress)
        {
            using (_logX.DebugCall(@"AnalyzeCommonRecommendations"))
            {
                // This relies on _analyzers having been set by Analyze first.
                int counter = _analyzers.Count;
                // The same total as in Analyze: the analyzers and these four steps.
                int totalSteps = counter + 4;

                progress.SetStepName(string.Format("Analyzing snapshot data - step {0} of {1}", ++counter, totalSteps));
                sc.Options.UpdateState(AnalysisStateType.Running, "Analyze encrypted connections", counter, totalSteps);
                if (common.EncryptedConnections)
                {
                    AddEncryptedConnections(sc);
                }

                progress.SetStepName(string.Format("Analyzing snapshot data - step {0} of {1}", ++counter, totalSteps));
                sc.Options.UpdateState(AnalysisStateType.Running, "Analyze multiple instances", counter, totalSteps);
                if (common.MultipleInstances)
                {
                    AnalyzeMultipleInstances(sc);
                }

                progress.SetStepName(string.Format("Analyzing snapshot data - step {0} of {1}", ++counter, totalSteps));
                sc.Options.UpdateState(AnalysisStateType.Running, "Analyze themes", counter, totalSteps);
                if (common.ThemesService)
                {
                    AnalyzeThemes(sc);
                }

                progress.SetStepName(string.Format("Analyzing snapshot data - step {0} of {1}", ++counter, totalSteps));
                sc.Options.UpdateState(AnalysisStateType.Running, "Analyze page compression", counter, totalSteps);
                if (common.PageCompression)
                {
                    AnalyzePageCompression(sc, conn);
                }
            }
        }

        //----------------------------------------------------------------------------
        void AnalyzePageCompression(SnapshotCollector sc, SqlConnection conn)
        {
            using (_logX.DebugCall("AnalyzePageCompression"))
            {
                // A null result covers several cases: no candidates, an unsupported version or
                // edition, missing collector data, or a caught collector error.
                var candidates = GetCompressionCandidates(sc, conn);
                if (candidates == null)
                {
                    _logX.Debug("No compression candidates found");
                    return;
                }

                foreach (PageCompressionCandidate candidate in candidates)
                {
                    var rec = new PageCompressionRecommendation();
                    rec.DatabaseName = candidate.DatabaseName;
                    rec.TableName = candidate.TableName;
                    rec.SchemaName = candidate.SchemaName;
                    rec.IndexName = candidate.IndexName;
                    rec.CurrentSizeKB = candidate.CurrentSizeKB;
                    rec.CompressedSizeKB = candidate.CompressedSizeKB;
                    _recommendations.Add(rec);
                }
            }
        }

        /// <summary>
        /// Returns null unless the server can use page compression. Major version 10 must have an
        /// edition string starting with Enterprise or Developer, and major versions 11 and above
        /// are accepted for any edition. Example: version 10 with a Standard edition returns null,
        /// while version 13 with Standard goes on to run the collector.
        /// </summary>
        private List<PageCompressionCandidate> GetCompressionCandidates(SnapshotCollector sc, SqlConnection conn)
        {
            using (_logX.DebugCall("GetCompressionCandidates"))
            {
                CheckCancelled(sc);

                // CheckCancelled above has already read sc, so this check only logs for a null
                // collector if that call returned.
                if (sc == null)
                {
                    _logX.Debug(@"null SnapshotCollector");
                    return null;
                }
                if (sc.ServerPropertiesCollector == null)
                {
                    _logX.Debug(@"null ServerPropertiesCollector");
                    return null;
                }
                if (sc.ServerPropertiesCollector.ServerVersion == null)
                {
                    _logX.Debug(@"null ServerVersion");
                    return null;
                }

                var version = sc.ServerPropertiesCollector.ServerVersion;

                if (version.Major < 10)
                {
                    _logX.DebugFormat(@"Page compression not supported for {0}", version.ToString());
                    return null;
                }

                var serverEdition = sc.ServerPropertiesCollector.ServerEdition;

                // need + for 2008
                if (version.Major == 10 && !serverEdition.StartsWith(@"Enterprise") && !serverEdition.StartsWith(@"Developer"))
                {
                    _logX.DebugFormat(@"Page compression not supported for {0}", version.ToString());
                    return null;
                }

                try
                {
                    // The collector runs on the caller's open connection, wrapped in a
                    // CollectorState.
                    var collector = new Collectors.PageCompressionCollector(sc.ServerPropertiesCollector.ServerVersion, 30, 0) { ConnectionInfo = sc.Options.ConnectionInfo };
                    collector.Run(new Collectors.CollectorState(conn));
                    if (collector.Candidates == null)
                    {
                        _logX.Debug(@"No page compression candidates.");
                        return null;
                    }
                    // Copies the candidates into a new list, so later changes to the collector's
                    // sequence do not affect the caller.
                    return new List<PageCompressionCandidate>(collector.Candidates);
                }
                catch (Exception exc)
                {
                    ExceptionLogger.Log(_logX, @"GetCompressionCandidates() Exception:", exc);
                }
                return null;
            }
        }

        /// <summary>
        /// Adds one CpuThemesRecommendation when WMI reports a service named Themes as running. Any
        /// missing collector data ends the check silently after a debug log.
        /// </summary>
        void AnalyzeThemes(SnapshotCollector sc)
        {
            using (_logX.DebugCall(@"AnalyzeThemes"))
            {
                CheckCancelled(sc);

                if (sc == null)
                {
                    _logX.Debug(@"null SnapshotCollector");
                    return;
                }
                if (sc.Options == null)
                {
                    _logX.Debug(@"null Options");
                    return;
                }
                if (sc.WMIServiceCollector == null)
                {
                    _logX.Debug(@"null WMIServiceCollector");
                    return;
                }

                // Check Service State in WMI
                if (sc.WMIServiceCollector.IsRunning(@"Themes"))
                {
                    _logX.Debug(@"Adding recommendation for Themes service");
                    _recommendations.Add(new CpuThemesRecommendation());
                }
            }
        }

        /// <summary>
        /// Finds the SQL Server process by the process id from server properties, then counts other
        /// processes with the same name. A recommendation is added only if at least one of them
        /// runs at the same or a higher priority.
        /// </summary>
        void AnalyzeMultipleInstances(SnapshotCollector sc)
        {
            using (_logX.DebugCall(@"AnalyzeMultipleInstances"))
            {
                CheckCancelled(sc);

                if (sc == null)
                {
                    _logX.Debug(@"null SnapshotCollector");
                    return;
                }
                if (sc == null)
                {
                    _logX.Debug(@"null SnapshotCollector");
                    return;
                }
                if (sc.WMIProcessCollector == null)
                {
                    _logX.Debug(@"null WMIProcessCollector");
                    return;
                }
                if (sc.ServerPropertiesCollector == null)
                {
                    _logX.Debug(@"null ServerPropertiesCollector");
                    return;
                }

                _logX.DebugFormat(@"Find SQL Server process by id {0}", sc.ServerPropertiesCollector.ServerProcessID);
                WMIProcess wmiProcess = sc.WMIProcessCollector.GetProcessById(sc.ServerPropertiesCollector.ServerProcessID);
                if (wmiProcess == null)
                {
                    _logX.Debug(@"null WMIProcess");
                    return;
                }

                _logX.DebugFormat(@"{0} found with id {1} and priority {2}", wmiProcess.Name, wmiProcess.ProcessId, wmiProcess.Priority);

                // Example: the server runs at priority 8 and there are two other same-named
                // processes at 8 and 6. Then instanceCount is 2, foundHighProcess is true, and the
                // recommendation is built with 3.
                int instanceCount = 0;
                bool foundHighProcess = false;
                foreach (var process in sc.WMIProcessCollector.Processes)
                {
                    // The comparison ignores case, and the process id check leaves out the
                    // analyzed server itself.
                    if (string.Compare(process.Name, wmiProcess.Name, true) == 0 && wmiProcess.ProcessId != process.ProcessId)
                    {
                        instanceCount++;
                        if (process.Priority >= wmiProcess.Priority)
                        {
                            foundHighProcess = true;
                            _logX.DebugFormat(@"Process {0} is running at priority {1}.  Recommendation being added.", process.ProcessId, process.Priority);
                        }
                    }
                }

                if (foundHighProcess)
                {
                    _logX.DebugFormat(@"Multiple instance recommendation being added due to {0} additional sql server instance(s).", instanceCount);
                    // Adding 1 counts the analyzed instance together with the others.
                    _recommendations.Add(new CpuMultipleInstancesRecommendation(instanceCount + 1));
                }
            }
        }

        /// <summary>
        /// Checks the same prerequisites as the other common steps. Once they pass, it only writes
        /// a debug line and adds no recommendation.
        /// </summary>
        void AddEncryptedConnections(SnapshotCollector sc)
        {
            using (_logX.DebugCall(@"AddEncryptedConnections"))
            {
                CheckCancelled(sc);

                if (sc == null)
                {
                    _logX.Debug(@"null SnapshotCollector");
                    return;
                }
                if (sc.ServerPropertiesCollector == null)
                {
                    _logX.Debug(@"null ServerPropertiesCollector");
                    return;
                }
                if (sc.SampledServerResourcesCollector == null)
                {
                    _logX.Debug(@"null SampledServerResourcesCollector");
                    return;
                }

                _logX.Debug(@"Skipped the add of CpuEncryptedConnectionsRecommendation (SDR-P12).");
            }
        }

        /// <summary>
        /// A lazy iterator: each enumeration reads the current lists, yielding every analyzer's
        /// recommendations in analyzer order and then this class's own. Null lists are skipped.
        /// Called before Analyze, it yields only the empty own list.
        /// </summary>
        internal IEnumerable<IRecommendation> GetRecommendations()
        {
            if (_analyzers != null)
            {
                foreach (var analyzer in _analyzers)
                {
                    var recs = analyzer.GetRecommendations();
                    if (recs != null)
                    {
                        foreach (var rec in recs)
                        {
                            yield return rec;
                        }
                    }
                }
            }

            if (_recommendations != null)
            {
                foreach (var rec in _recommendations)
                {
                    yield return rec;
                }
            }
        }

        /// <summary>
        /// Works like GetRecommendations: exceptions from each analyzer come first, in analyzer
        /// order, then this class's own list.
        /// </summary>
        internal IEnumerable<Exception> GetExceptions()
        {
            if (_analyzers != null)
            {
                foreach (var analyzer in _analyzers)
                {
                    var exceptions = analyzer.GetExceptions();
                    if (exceptions != null)
                    {
                        foreach (var e in exceptions)
                        {
                            yield return e;
                        }
                    }
                }
            }

            if (_exceptions != null)
            {
                foreach (var e in _exceptions)
                {
                    yield return e;
                }
            }
        }

        /// <summary>
        /// The order here sets the step order and numbering in Analyze. Yields 11 analyzers, or 10
        /// when the connection is Azure or Amazon, because DeadlockAnalyzer is left out for both.
        /// </summary>
        IEnumerable<IAnalyzeSnapshot> GetAnalyzers(SnapshotCollector sc)
        {
            yield return new MemoryAnalyzer();
            yield return new ProcessorAnalyzer();
            yield return new NetworkAnalyzer();
            yield return new ServerAnalyzer();
            yield return new IoAnalyzer();
            yield return new BlockingAnalyzer();
            yield return new TransactionAnalyzer();
            yield return new JobAnalyzer();

            if (!sc.Options.ConnectionInfo.IsAzure && !sc.Options.ConnectionInfo.IsAmazon)
            {
                yield return new DeadlockAnalyzer();
            }
            yield return new ServerConfigurationAnalyzer();
            yield return new WaitStatsAnalyzer();
        }
    }
}
