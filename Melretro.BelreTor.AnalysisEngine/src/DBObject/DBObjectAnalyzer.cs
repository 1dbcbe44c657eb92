/*
 * Runs the per-database object analysis for one SQL Server or Azure SQL connection and gathers the
 * snapshots and exceptions it produces. Analyze first runs DBPropertiesAnalyzer to get the
 * database list. On Azure it also runs three server-level Azure analyzers and then clears them. It
 * then builds the analyzer set with GetAnalyzers and, for each database, reopens the connection on
 * that database, runs every analyzer in turn and moves their output into the shared lists. Cancel
 * may come from another thread: it sets a flag that Analyze checks between steps and relays the
 * request to every analyzer subscribed to NotifyCancelRequested.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using BBS.TracerX;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.BelreTor.Common.Recommendations;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.State;
using Melretro.BelreTor.AnalysisEngine.Batches;
using Melretro.BelreTor.AnalysisEngine.Cancel;
using Melretro.BelreTor.AnalysisEngine.DBObject.Analyzers;
using Melretro.BelreTor.AnalysisEngine.Engine;
using Melretro.BelreTor.Common;

namespace Melretro.BelreTor.AnalysisEngine.DBObject
{
    using Snapshot = Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots.Snapshot;

    public class DBObjectAnalyzer : ICancelable
    {
        /// <summary>
        /// Static, so every instance writes to the same "DBObjectAnalyzer" logger.
        /// </summary>
        private static Logger _logX = Logger.GetLogger("DBObjectAnalyzer");
        /// <summary>
        /// Holds the cloud-server lookup for the current instance. Analyze sets it and GetAnalyzers
        /// sets it again; the Amazon "model" skip in the database loop reads it.
        /// </summary>
        private CommonSettings _server;

        /// <summary>
        /// Names of the databases to analyze, taken from DBPropertiesAnalyzer.Databases once that
        /// analyzer has run.
        /// </summary>
        private List<string> _dbs = new List<string>();
        private List<IRecommendation> _recommendations = new List<IRecommendation>();
        /// <summary>
        /// Collects results from every analyzer across all databases; analyzers are cleared after
        /// each copy, so each result is added once.
        /// </summary>
        private List<Snapshot> _snapshots = new List<Snapshot>();
        private List<Exception> _exceptions = new List<Exception>();
        /// <summary>
        /// Only Cancel sets this flag and nothing resets it, so one cancel stops every later step
        /// of Analyze on this instance.
        /// </summary>
        private bool _cancelRequested = false;

        /// <summary>
        /// Each analyzer's CancelRequested is added here just before or after it is built, so
        /// Cancel can reach analyzers that are running inside Analyze.
        /// </summary>
        private event System.EventHandler NotifyCancelRequested;

        /// <summary>
        /// Sets the flag before raising the event, so any loop that checks IsCancelled stops even
        /// when a handler throws. Each analyzer is told on its own, so one that throws does not
        /// keep the others from hearing of the cancel.
        /// </summary>
        public void Cancel()
        {
            _cancelRequested = true;
            if (this.NotifyCancelRequested != null)
            {
                _logX.Debug("Notifying all db analyzers of cancel request.");

                foreach (EventHandler handler in this.NotifyCancelRequested.GetInvocationList())
                {
                    try
                    {
                        handler(this, EventArgs.Empty);
                    }
                    catch (Exception)
                    {
                        //could happen in rare circumstances where one analyzer has already been cancelled on its own and we're notifying all
                        //it says a connection cannot be Reset when it is closed while busy in BatchExecutor. We can ignore this exception.
                    }
                }
            }
        }

        /// <summary>
        /// Analyze reads this between steps; a cancel takes effect at the next check, not in the
        /// middle of a running analyzer.
        /// </summary>
        public bool IsCancelled
        {
            get { return _cancelRequested; }
        }

        public void Analyze(DBObjectAnalyzerOptions op, Progress progress)
        {
            using (Logger.CallEnder ender = _logX.InfoCall("Analyze"))
            {
                // Reports 0 of 100 before connecting, so callers see the step begin even if the
                // connection fails.
                op.UpdateState(AnalysisStateType.RecommendationAnalysisRunning, "Starting database object analysis", 0, 100);
                var ssnh = new SQLSchemaNameHelper(op.ConnectionInfo);
                // Set before GetConnection so the connection is made with Multiple Active Result
                // Sets, letting more than one open reader share this single connection.
                op.ConnectionInfo.MultipleActiveResultSets = true;
                bool failed = false;

                try
                {
                    op.UpdateState(AnalysisStateType.RecommendationAnalysisRunning, String.Format("Connecting to {0}...", op.ConnectionInfo.InstanceName), 0, 100);
                    using var conn = SQLHelper.GetConnection(op.ConnectionInfo);
                    op.UpdateState(AnalysisStateType.RecommendationAnalysisRunning, "Connection complete.", 0, 100);

                    _logX.Debug("DBPropertiesAnalyzer start...");
                    progress.AddAnalysisWork(100);
                    progress.SetStepName("Getting list of databases for analysis");
                    op.UpdateState(AnalysisStateType.RecommendationAnalysisRunning, "Building list of databases...", 0, 100);

                    // The server version is read from the live connection and passed to each
                    // analyzer so they can pick version-specific queries.
                    var dboa = new DBPropertiesAnalyzer(new ServerVersion(conn.ServerVersion), conn, ssnh);
                    NotifyCancelRequested += dboa.CancelRequested;
                    dboa.Options = op;
                    dboa.Run();

                    // After a cancel, partial results from this analyzer are not copied, though
                    // they are still cleared below.
                    if (!IsCancelled)
                    {
                        _snapshots.AddRange(dboa.GetSnapshots());
                        _exceptions.AddRange(dboa.GetExceptions());
                    }

                    // FindCloudServer uses the instance name to decide whether the Azure branch
                    // runs here and in GetAnalyzers.
                    _server = CommonSettings.Default;
                    _server.FindCloudServer(ssnh.Info.InstanceName);

                    if (_server != null && _server.IsAzureServer)
                    {
                        var aznpana = new AzurePublicNetworkAccessAnalyzer(new ServerVersion(conn.ServerVersion), conn, ssnh);
                        NotifyCancelRequested += aznpana.CancelRequested;
                        aznpana.Run();
                        if (!IsCancelled)
                        {
                            _snapshots.AddRange(aznpana.GetSnapshots());
                            _exceptions.AddRange(aznpana.GetExceptions());
                        }

                        var azallipsana = new AzureAccessAllIPsAnalyzer(new ServerVersion(conn.ServerVersion), conn, ssnh);
                        NotifyCancelRequested += azallipsana.CancelRequested;
                        azallipsana.Run();
                        if (!IsCancelled)
                        {
                            _snapshots.AddRange(azallipsana.GetSnapshots());
                            _exceptions.AddRange(azallipsana.GetExceptions());
                        }

                        var azqsdana = new AzureQueryStoreDefaultsChangedAnalyzer(new ServerVersion(conn.ServerVersion), conn, ssnh);
                        NotifyCancelRequested += azqsdana.CancelRequested;
                        azqsdana.Run();
                        if (!IsCancelled)
                        {
                            _snapshots.AddRange(azqsdana.GetSnapshots());
                            _exceptions.AddRange(azqsdana.GetExceptions());
                        }

                        // Clear these as these rules should be evaluated per Azure SQL Database instead of DTU pools
                        azallipsana.ClearSnapshots();
                        azallipsana.ClearRecommendations();
                        azallipsana.ClearExceptions();
                        aznpana.ClearSnapshots();
                        aznpana.ClearRecommendations();
                        aznpana.ClearExceptions();
                        azqsdana.ClearRecommendations();
                        azqsdana.ClearExceptions();
                        azqsdana.ClearSnapshots();
                    }

                    // Cleared only after its snapshots and exceptions were copied above, and
                    // before Databases is read.
                    dboa.ClearSnapshots();
                    dboa.ClearRecommendations();
                    dboa.ClearExceptions();

                    _dbs = dboa.Databases;
                    _logX.Debug("DBPropertiesAnalyzer complete.");

                    // Throwing here ends the analysis; the cancelled state is set below.
                    if (IsCancelled)
                    {
                        ThrowOperationCancelled();
                    }

                    // Checked before GetAnalyzers, which reads the server version and builds a
                    // server overview over this connection.
                    SQLHelper.CheckConnection(conn);

                    // ToList runs the iterator once, so every database reuses the same analyzer
                    // instances and the same server overview.
                    var analyzers = GetAnalyzers(conn, ssnh).ToList();

                    if (analyzers.Count <= 0)
                    {
                        // Returning here skips the final state update at the end of the method.
                        return;
                    }

                    // Subscribed only now, so a cancel raised before this point reaches only the
                    // analyzers subscribed earlier, plus the flag.
                    analyzers.ForEach(a => NotifyCancelRequested += a.CancelRequested);

                    int analyzerCount = analyzers.Count;
                    // Counts databases that are not skipped as Amazon "model", including blocked
                    // ones. It is used as a 1-based position, reported as dbCount - 1 of
                    // _dbs.Count.
                    int dbCount = 0;
                    // Work is sized as analyzers times databases. Blocked databases and Amazon
                    // "model" databases count toward it too, and complete their share when skipped.
                    // Example: 20 analyzers and 5 databases add 100 units.
                    progress.AddAnalysisWork(analyzerCount * _dbs.Count);
                    progress.AnalysisWorkCompleted(100);//for the initial preliminary work above.

                    op.UpdateState(AnalysisStateType.RecommendationAnalysisRunning, String.Format("There are {0} databases being considered for analysis.", _dbs.Count), 0, 100);

                    foreach (var db in _dbs)
                    {
                        //skipping model if amazon
                        if (_server != null && _server.IsAmazonServer && (db == "model"))
                        {
                            progress.AnalysisWorkCompleted(analyzerCount);
                            continue;
                        }
                        dbCount++;

                        // Checked after dbCount++ and before the connection is touched, so a
                        // cancel stops the loop before the next database is opened.
                        if (IsCancelled) { break; }

                        // SqlConnection accepts a new ConnectionString only while closed, so it
                        // must be closed before the next database is targeted.
                        conn.Close();

                        // The connection string is cleared, DatabaseName is set and the string is
                        // read back, in that order, to point the reopened connection at db.
                        op.ConnectionInfo.ConnectionString = string.Empty;
                        op.ConnectionInfo.DatabaseName = db;
                        conn.ConnectionString = op.ConnectionInfo.ConnectionString;
                        conn.Open();

                        progress.SetStepName("Analyzing database objects for '" + db + "'");

                        // The connection is opened even for a blocked database.
                        if (op.IsDatabaseBlocked(db))
                        {
                            _logX.InfoFormat("Database {0} is being blocked.  Skipping to the next database.", db);
                            // Example: on Amazon with databases [a, model, b], model is skipped
                            // before dbCount++, so b reports 1 of 3.
                            op.UpdateState(AnalysisStateType.RecommendationAnalysisRunning, String.Format("Skipping database {0}.", db), dbCount - 1, _dbs.Count);
                            progress.AnalysisWorkCompleted(analyzerCount);
                            continue;
                        }

                        op.UpdateState(AnalysisStateType.RecommendationAnalysisRunning, String.Format("Analyzing database {0}.", db), dbCount - 1, _dbs.Count);
                        _logX.InfoFormat("Starting DBO analyzers for database '{0}'", db);

                        // A failure inside this block is recorded for db and the loop moves on to
                        // the next database; it does not end the whole analysis.
                        try
                        {
                            SQLHelper.CheckConnection(conn);
                            // Each break leaves the database loop without completing this
                            // database's progress units; the cancelled state is set after the try.
                            if (IsCancelled) { break; }

                            conn.ChangeDatabase(db);
                            if (IsCancelled) { break; }

                            _logX.DebugFormat("'{0}' analyzers starting...", db);
                            // Analyzers run one after another in list order. An exception from one
                            // skips the rest for this database and is caught at the outer catch
                            // below.
                            analyzers.ForEach(a => a.Run());
                            _logX.DebugFormat("'{0}' analyzers complete.", db);

                            if (IsCancelled) { break; }

                            //analyzers saved snapshots to their own lists, so save the snapshots to the main DbObjectAnalyzer list.
                            analyzers.ForEach(a =>
                            {
                                // Errors while copying or clearing one analyzer's lists are
                                // ignored, so the other analyzers' results are still collected.
                                try
                                {
                                    _snapshots.AddRange(a.GetSnapshots());
                                    _exceptions.AddRange(a.GetExceptions());
                                    a.ClearSnapshots();
                                    a.ClearRecommendations();
                                    a.ClearExceptions();
                                }
                                catch (Exception) { }
                            });
                        }
                        catch (Exception ex)
                        {
                            ExceptionLogger.Log(_logX, "DBObjectAnalyzer Analyze: " + db, ex);
                            AddException(String.Format("Object analyzer failed for database '{0}'.", db), ex);
                        }

                        // Runs after a caught analyzer failure as well, so the database still
                        // counts as done and its analyzerCount units are completed.
                        op.UpdateState(AnalysisStateType.RecommendationAnalysisRunning, String.Format("Completed analysis of database {0}.", db), dbCount - 1, _dbs.Count);
                        progress.AnalysisWorkCompleted(analyzerCount);
                    }

                    _logX.Info("Completed all dbo analyzers.");
                }
                catch (OperationCanceledException) when (IsCancelled)
                {
                    // A user stop is no failure: it is reported below.
                }
                catch (Exception ex)
                {
                    // Marks failure so the completion message below is not reported over the
                    // failed state.
                    failed = true;
                    AddException("Database object analyzer failed.", ex);
                    op.CancelState(AnalysisStateType.RecommendationAnalysisRunning, String.Format("Database object analysis failed with message: {0}.", ex.Message));
                }

                // This runs after a failure too. A cancel overrides the state; after a failure
                // the failed state stays.
                if (IsCancelled)
                {
                    // Runs when the loop breaks early on cancel and when the cancel exception was
                    // caught above.
                    op.CancelState(AnalysisStateType.RecommendationAnalysisRunning, String.Format("User stopped analysis early."));
                }
                else if (!failed)
                {
                    op.UpdateState(AnalysisStateType.RecommendationAnalysisRunning, "Completed database object analysis.", 100, 100);
                }
            }
        }

        /// <summary>
        /// Called when a cancel is seen after the database list is built; the filtered catch in
        /// Analyze turns the throw into a clean exit.
        /// </summary>
        private void ThrowOperationCancelled()
        {
            throw new OperationCanceledException();
        }

        protected void AddException(string msg)
        {
            AddException(msg, null);
        }

        /// <summary>
        /// Wraps msg around e (which may be null) as the inner exception. Throwing and catching the
        /// wrapper gives it a stack trace before it is stored.
        /// </summary>
        protected void AddException(string msg, Exception e)
        {
            try
            {
                throw new Exception(msg, e);
            }
            catch (Exception ex)
            {
                AddException(ex);
            }
        }

        protected void AddException(Exception ex)
        {
            _exceptions.Add(ex);
        }

        /// <summary>
        /// Each getter returns the live list, not a copy, so callers see later additions and any
        /// change they make affects this instance.
        /// </summary>
        public List<IRecommendation> GetRecommendations()
        {
            return _recommendations;
        }

        public List<Snapshot> GetSnapshots()
        {
            return _snapshots;
        }

        public List<Exception> GetExceptions()
        {
            return _exceptions;
        }     

        /// <summary>
        /// Lazy iterator: nothing below runs until it is enumerated. Azure servers get 13
        /// Azure-only analyzers. Other servers get security and backup analyzers, plus
        /// EnterpriseDatabaseAnalyzer when the major version is above 9. Both then get the 15
        /// shared analyzers, and HighIndexUpdatesAnalyzer is added only when the uptime check below
        /// passes.
        /// </summary>
        private IEnumerable<BaseDBOAnalyzer> GetAnalyzers(SqlConnection conn, SQLSchemaNameHelper ssnh)
        {
            var ver = new ServerVersion(conn.ServerVersion);

            _server = CommonSettings.Default;
            _server.FindCloudServer(ssnh.Info.InstanceName);

            // The overview type follows the same Azure test as the analyzers and is passed to the
            // index contention, overlapping index and high index update analyzers.
            IServerOverview so;
            if (_server != null && _server.IsAzureServer) // Azure SQL Database(managed instance)
            {
                so = new ServerOverviewAzure(conn, ver);
                yield return new AzureBlockingProcessAnalyzer(ver, conn, ssnh);
                yield return new AzureWaitingBatchesAnalyzer(ver, conn, ssnh);
                yield return new AzureDatabaseStorageCapacityAnalyzer(ver, conn, ssnh);
                yield return new AzureDatabaseDTUCapacityAnalyzer(ver, conn, ssnh);
                yield return new AzureGeoReplicatedSecondaryAnalyzer(ver, conn, ssnh);
                yield return new AzureDatabaseServiceTierAnalyzer(ver, conn, ssnh);
                yield return new AzureGeoReplicatedSecondarysuspendedAnalyzer(ver, conn, ssnh);
                yield return new AzureDatabaseWorkerThreadsAnalyzer(ver, conn, ssnh);
                yield return new AzureGeoReplicationAnalyzer(ver, conn, ssnh);
                yield return new AzureAccessAllIPsAnalyzer(ver, conn, ssnh);
                yield return new AzurePublicNetworkAccessAnalyzer(ver, conn, ssnh);
                yield return new AzureDatabaseUserSessionsAnalyzer(ver, conn, ssnh);
                yield return new AzureQueryStoreDefaultsChangedAnalyzer(ver, conn, ssnh);
            }
            else
            {
                so = new ServerOverview(conn, ver);
                yield return new DBSecurityAnalyzer(ver, conn, ssnh);
                yield return new BackupAndRecoveryAnalyzer(ver, conn, ssnh);

                if (ver.Major > 9) //sql 2008 and higher only
                {
                    yield return new EnterpriseDatabaseAnalyzer(ver, conn, ssnh);
                }
            }

            yield return new DisabledIndexAnalyzer(ver, conn, ssnh);
            yield return new FragmentedIndexesAnalyzer(ver, conn, ssnh);
            yield return new IndexContentionAnalyzer(ver, conn, ssnh, so);
            yield return new OverlappingIndexesAnalyzer(ver, conn, ssnh, so);
            yield return new OutOfDateStatsAnalyzer(ver, conn, ssnh);
            yield return new SQLModuleOptionsAnalyzer(ver, conn, ssnh);
            yield return new NonIncrementalColumnStatAnalyzer(ver, conn, ssnh);
            yield return new HashIndexAnalyzer(ver, conn, ssnh);
            yield return new QueryStoreAnalyzer(ver, conn, ssnh);
            yield return new InMemoryTableIndexAnalyzer(ver, conn, ssnh);
            yield return new QueryAnalyzer(ver, conn, ssnh);
            yield return new FilteredIndexAnalyzer(ver, conn, ssnh);
            yield return new ColumnStoreIndexAnalyzer(ver, conn, ssnh);
            yield return new HighCPUTimeProcedureAnalyzer(ver, conn, ssnh);
            yield return new LargeTableStatsAnalyzer(ver, conn, ssnh);

            // The check needs the server's startup date to be more than six days ago. Example: a
            // server started three days ago fails it, so HighIndexUpdatesAnalyzer is left out.
            if (so.StartupDate < DateTime.Now.AddDays(-6))
            {
                yield return new HighIndexUpdatesAnalyzer(ver, conn, ssnh, so);
            }
            else
            {
                _logX.Info("The high index update analyzer is not being performed since the server has not been running for 24 hours.");
            }
        }      

        /// <summary>
        /// Fills _dbs directly from sys.databases, as an alternative to
        /// DBPropertiesAnalyzer.Databases.
        /// </summary>
        private void LoadDatabases(SqlConnection conn)
        {
            using (Logger.CallEnder ender = _logX.InfoCall("LoadDatabases"))
            {
                // database_id > 4 leaves out the four system databases. Columns are read by
                // position, so the select order must match the indexes below.
                var query = "select name, compatibility_level, state, state_desc from sys.databases where database_id > 4";
                int COL_NAME = 0;
                int COL_COMPAT = 1;
                int COL_STATE = 2;
                int COL_STATE_DESC = 3;

                // Cleared before the query, so a query failure leaves _dbs empty or holding only
                // the rows read before the error.
                _dbs.Clear();

                try
                {
                    using (SqlCommand command = new SqlCommand(query, conn))
                    {
                        command.CommandType = CommandType.Text;
                        command.CommandTimeout = BatchConstants.DefaultCommandTimeout;

                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Rows with a null name are skipped silently, without a log entry.
                                if (!DataHelper.IsNull(reader[COL_NAME]))
                                {
                                    var name = reader[0].ToString();
                                    var tinyInt = DataHelper.ToTinyInt(reader, COL_COMPAT);

                                    // Compatibility levels below 90 are logged and skipped.
                                    // Example: a database at level 80 is skipped, while one at 150
                                    // goes on to the state check.
                                    if (tinyInt < 90) // SQL 2005 or higher
                                    {
                                        _logX.Info(string.Format("Database '{0}' is being skipped due to compatibility level {1}", name, tinyInt));
                                    }
                                    else
                                    {
                                        tinyInt = DataHelper.ToTinyInt(reader, COL_STATE);

                                        // In sys.databases, state 0 is ONLINE, so only online
                                        // databases are added. Any other state is logged with its
                                        // description from the state_desc column.
                                        if (tinyInt != 0) // non-zero usually means non-accessable
                                        {
                                            _logX.Info(string.Format("Database '{0}' is being skipped due to state {1} ({2})", name, tinyInt, DataHelper.ToString(reader, COL_STATE_DESC)));
                                        }
                                        else
                                        {
                                            _dbs.Add(name);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and not rethrown, so the caller receives no failure signal
                    // beyond what is already in _dbs.
                    ExceptionLogger.Log(_logX, "DBObjectAnalyzer.LoadDatabases() Exception: ", ex);
                }
            }
        }
    }
}
