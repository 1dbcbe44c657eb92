/*
 * Applies or undoes a list of recommendations against one SQL Server instance on a thread-pool
 * thread, and reports each step through config.FireStatusChanged. Run resets the cancel flag and
 * the completion event, then queues OptimizeNow. OptimizeNow opens one connection and handles each
 * recommendation in turn: it either runs the generated T-SQL fix or undo script in batches or, for
 * the two RDS recommendation types on a server flagged as Amazon, calls the RDS ModifyDBInstance
 * API. A shared step count, raised by BeginStep and lowered by EndStep, decides when the run is
 * over; the EndStep that brings it to zero fires OptimizationFinish, clears IsRunning and releases
 * Wait. Cancel sets a flag that is checked between recommendations and between batches, and
 * cancels whichever SqlCommand is executing at that moment.
 */
using Amazon;
using Amazon.RDS;
using Amazon.RDS.Model;
using BBS.TracerX;
using Melretro.BelreTor.Common.Audit;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using MelretroRecommendationType = Melretro.BelreTor.Common.Recommendations.RecommendationType;
using Melretro.BelreTor.Common;
using Melretro.BelreTor.Common.Configuration;
using Melretro.BelreTor.Common.Recommendations;
using Melretro.BelreTor.Common.Services;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Threading;
using System.Collections.Generic;

namespace Melretro.BelreTor.AnalysisEngine.Engine
{
    /// <summary>
    /// OptimizationEngine is responsible for peforming optimizations on one or more SQL Server instances.
    /// </summary>

    internal class OptimizationEngine : MarshalByRefObject, IOptimizationEngine
    {
        /// <summary>
        /// Holds the connection details, the Undoflag that chooses between applying and undoing,
        /// and the FireStatusChanged sink that every status report goes through.
        /// </summary>
        private OptimizationConfiguration config;
        /// <summary>
        /// Never null after construction; a null argument leaves it empty, so OptimizeNow still
        /// opens a connection but runs no recommendations, and only the start and end steps are
        /// reported.
        /// </summary>
        private List<IRecommendation> _recommendations;
        /// <summary>
        /// Taken from config.ConnectionInfo at construction; OptimizeNow uses it for the
        /// cloud-server lookup, while the rest of the class reads config.ConnectionInfo directly.
        /// </summary>
        private SqlConnectionInfo connectionInfo;
        /// <summary>
        /// Set by Run and cleared only by the EndStep that brings the step count to zero.
        /// </summary>
        private bool _isRunning;
        /// <summary>
        /// Number of steps begun but not yet ended, changed only through Interlocked; the run is
        /// over when it drops back to zero.
        /// </summary>
        private long stepsRunning;
        /// <summary>
        /// Set by Cancel and cleared by Run; polled before each recommendation and before each
        /// batch.
        /// </summary>
        private bool _cancelled;
        /// <summary>
        /// The command currently executing, or null between commands; guarded by _lockActiveCommand
        /// so that Cancel, called on another thread, can reach it.
        /// </summary>
        private SqlCommand _activeCommand;
        /// <summary>
        /// Built anew in OptimizeNow for each RDS recommendation and then used by the RunAPIFor
        /// methods, so those methods depend on it having been set just before they run.
        /// </summary>
        AmazonRDSClient _client;
        /// <summary>
        /// First dot-separated part of the instance name, set next to _client before each RDS call
        /// and sent as the identifier in every ModifyDBInstance request.
        /// </summary>
        string DBInstanceIdentifier;

        public bool IsRunning()
        {
            return _isRunning;
        }

        /// <summary>
        /// Starts unsignaled and is reset by Run, so Wait blocks until the final EndStep of the
        /// current run sets it; a Wait made before any Run blocks until some run finishes.
        /// </summary>
        private ManualResetEvent _completeEvent = new ManualResetEvent(false);
        private static BBS.TracerX.Logger LOG = BBS.TracerX.Logger.GetLogger("OptimizationEngine");
        /// <summary>
        /// Lock shared by SetActiveCommand and CancelActiveCommand so the active command is never
        /// replaced while a cancel is using it.
        /// </summary>
        private object _lockActiveCommand = new object();

        /// <summary>
        /// Copies the recommendations into a private list, so later changes to the caller's
        /// collection do not affect the run; nothing starts until Run is called.
        /// </summary>
        public OptimizationEngine(OptimizationConfiguration config, IEnumerable<IRecommendation> recommendations)
        {
            this.config = config;
            connectionInfo = config.ConnectionInfo;

            _recommendations = new List<IRecommendation>();
            if (recommendations != null)
            { 
                _recommendations.AddRange(recommendations);
            }
        }

        public override object InitializeLifetimeService()
        {
            // Always return null so we live forever.
            return null;
        }

        /// <summary>Wait for all optimization activity to complete.</summary>
        public void Wait()
        {
            _completeEvent.WaitOne();
        }

        /// <summary>Cancel all optimization activity.</summary>
        public void Cancel()
        {
            // The flag is set before the command is cancelled. The cancelled command's error is
            // caught per recommendation, and the loop then checks IsCancelled and stops instead of
            // going on to the next batch or recommendation.
            _cancelled = true;
            CancelActiveCommand();
            // The cancel is reported at once; OptimizationFinish still follows later, when the
            // steps in progress end.
            config.FireStatusChanged(OptimizationStatus.OptimizationCancel, null);
        }

        public bool IsCancelled
        {
            get { return _cancelled; }
        }

        internal void BeginStep()
        {
            BeginStep(null);
        }

        /// <summary>
        /// Every BeginStep must be matched by exactly one EndStep, as the try/finally pairs in this
        /// class do. An extra EndStep would end the run early, and an unmatched BeginStep would
        /// leave Wait blocked.
        /// </summary>
        internal void BeginStep(Object o)
        {
            Interlocked.Increment(ref stepsRunning);
            config.FireStatusChanged(OptimizationStatus.OptimizationBeginStep, o);
        }

        internal void EndStep()
        {
            EndStep(null);
        }

        internal void EndStep(Object o)
        {
            // Only the call that lowers the count to zero reports OptimizationFinish; every other
            // call reports OptimizationEndStep. With two recommendations the count goes 1, 2, 1,
            // 2, 1, 0, so Finish comes only from OptimizeNow's final EndStep.
            OptimizationStatus result = Interlocked.Decrement(ref stepsRunning) == 0 ? OptimizationStatus.OptimizationFinish : OptimizationStatus.OptimizationEndStep;
            config.FireStatusChanged(result, o);
            if (OptimizationStatus.OptimizationFinish == result)
            {
                // IsRunning turns false before waiters in Wait are released, so a caller woken by
                // the event sees the run as over.
                _isRunning = false;
                _completeEvent.Set();
            }
        }

        public void Run()
        {
            using (LOG.InfoCall("Run"))
            {
                // Set before any work is queued, so IsRunning already returns true when Run
                // returns.
                _isRunning = true;
                // A cancel ends the run it was given for; this run starts uncancelled.
                _cancelled = false;
                // Reset before the work is queued; otherwise a Set left over from the previous run
                // would let Wait return at once.
                _completeEvent.Reset();
                StartOptimization();
            }
        }

        private void StartOptimization()
        {
            // The starting step is begun here, before queuing, so the count stays at least one
            // while OptimizeNow runs and the per-recommendation steps cannot bring it to zero;
            // OptimizeNow's finally ends this step.
            BeginStep("Starting optimization");
            // OptimizeNow runs on a pool thread, so Run returns without waiting; callers use Wait
            // to block until the run completes.
            ThreadPool.QueueUserWorkItem(OptimizeNow);
        }

        void OptimizeNow(object arg)
        {
            try
            {
                // A thread's name can be set again, and a pool thread's name is reset after each
                // work item, so a later run on the same pool thread names it as well.
                Thread.CurrentThread.Name = "OptimizeNow";

                using (Logger.CallEnder e = LOG.InfoCall("OptimizeNow"))
                {
                    if (_recommendations != null)
                    {
                        // One connection serves every recommendation in the list and is disposed
                        // when the loop ends or when an exception leaves it.
                        using (SqlConnection conn = SQLHelper.GetConnection(config.ConnectionInfo))
                        {
                            foreach (IRecommendation r in _recommendations)
                            {
                                // Checked before each recommendation, so a cancel starts no
                                // further steps; a recommendation already in progress still ends
                                // its own step.
                                if (IsCancelled)
                                {
                                    break;
                                }

                                CommonSettings commstng = CommonSettings.Default;
                                commstng.FindCloudServer(connectionInfo.InstanceName);
                                // Only the two RDS recommendation types on an Amazon server go
                                // through the RDS API; every other recommendation, and every
                                // recommendation on a non-Amazon server, runs as T-SQL on the open
                                // connection.
                                if (null != commstng && commstng.IsAmazonServer)
                                {
                                    if (r.RecommendationType == MelretroRecommendationType.RDS_INSTANCE_PUBLIC_ACCESS || r.RecommendationType == MelretroRecommendationType.RDS_INSTANCE_MULTI_AVAILABILITY)
                                    {
                                        // The instance name is split on dots: the first part
                                        // becomes the RDS instance identifier and the third part
                                        // the region key, so a.b.US-WEST-2.c gives identifier a
                                        // and region US-WEST-2. A name with fewer than three parts
                                        // throws here; the outer catch reports that as
                                        // OptimizationError and ends the loop.
                                        string[] sdbInstanceName = config.ConnectionInfo.InstanceName.Split('.');
                                        DBInstanceIdentifier = sdbInstanceName[0];
                                        RegionEndpoint region = GetRegionEndPoint(sdbInstanceName[2]);
                                        // A new client is built for each RDS recommendation from
                                        // the access and secret keys in the connection info and
                                        // the region from GetRegionEndPoint.
                                        _client = new AmazonRDSClient(config.ConnectionInfo.AccessKey, config.ConnectionInfo.SecretKey, region);

                                        // Undoflag applies to the whole run, so every
                                        // recommendation in it is either applied or undone.
                                        if (config.Undoflag)
                                        {
                                            UndoOptimizationRDS(r);
                                        }
                                        else
                                        {
                                            OptimizeRDS(r);
                                        }
                                            
                                    }
                                    else
                                    {
                                        if (config.Undoflag)
                                        {
                                            UndoOptimization(conn, r);
                                        }
                                        else
                                        {
                                            Optimize(conn, r);
                                        }
                                    }
                                }
                                else
                                {
                                    if (config.Undoflag)
                                    {
                                        UndoOptimization(conn, r);
                                    }
                                    else
                                    {
                                        Optimize(conn, r);
                                    }
                                }

                                
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Failures inside a single recommendation are caught by Optimize, UndoOptimization
                // and their RDS forms. Only failures outside them, such as the connection, split
                // or client setup, arrive here, and they stop the remaining recommendations.
                ExceptionLogger.Log(LOG, "OptimizeNow Exception: ", e);
                config.FireStatusChanged(OptimizationStatus.OptimizationError, e);
            }
            finally
            {
                // Ends the step begun in StartOptimization. It runs even after an error, so the
                // count can reach zero and Wait is released.
                EndStep("Optimization complete");
            }
        }

        /// <summary>
        /// Applies an RDS recommendation through the API instead of T-SQL. The script generator is
        /// fetched only as a gate; when one exists, the request disables public access or enables
        /// Multi-AZ for DBInstanceIdentifier, using the client OptimizeNow has just built.
        /// </summary>
        void OptimizeRDS(IRecommendation r)
        {

            // The same status object is passed to BeginStep and EndStep, so listeners see one
            // instance go from in progress to finished.
            RecommendationExecutionStatus recommendationStatus = new RecommendationExecutionStatus(r);

            BeginStep(recommendationStatus);
            try
            {
                if (r.IsScriptGeneratorProvider)
                {
                    IScriptGenerator gen = ((IScriptGeneratorProvider)r).GetScriptGenerator();
                    if (gen != null)
                    {
                        recommendationStatus.OptimizationException = null;

                        if (r.RecommendationType == MelretroRecommendationType.RDS_INSTANCE_PUBLIC_ACCESS)
                            RunAPIForRDSInstancePublicAccessDisable();
                        else if (r.RecommendationType == MelretroRecommendationType.RDS_INSTANCE_MULTI_AVAILABILITY)
                            RunAPIForRDSInstanceMultiAvailabilityZoneFailover();

                    }
                }
            }
            catch (Exception exc)
            {
                // The failure is stored on the status instead of being rethrown, so OptimizeNow
                // goes on to the next recommendation.
                recommendationStatus.OptimizationException = exc;
                recommendationStatus.UndoOptimizationException = null;
                ExceptionLogger.Log(LOG, "Optimize Exception: ", exc);
            }
            finally
            {
                // Complete is set even after a failure; success and failure are told apart by
                // OptimizationException.
                recommendationStatus.OptimizationComplete = true;
                recommendationStatus.OptimizationUndone = false;
                recommendationStatus.OptimizationInProgress = false;
                EndStep(recommendationStatus);
            }
        }

        /// <summary>
        /// Requests Multi-AZ on for DBInstanceIdentifier with ApplyImmediately, so RDS applies the
        /// change now rather than at the next maintenance window.
        /// </summary>
        void RunAPIForRDSInstanceMultiAvailabilityZoneFailover()
        {
            using (Logger.CallEnder e = LOG.InfoCall("RunAPIForRDSInstanceMultiAvailabilityZoneFailover"))
            {
                try
                {

                    ModifyDBInstanceRequest request = new ModifyDBInstanceRequest
                    {
                        DBInstanceIdentifier = DBInstanceIdentifier,
                        MultiAZ = true,
                        ApplyImmediately = true
                    };

                    _client.ModifyDBInstance(request);

                }
                catch (Exception exc)
                {
                    throw exc;
                }
            }
        }
        /// <summary>
        /// Undo action for RDS_INSTANCE_PUBLIC_ACCESS: sets PubliclyAccessible back to true and
        /// applies it immediately.
        /// </summary>
        void RunAPIForRDSInstancePublicAccessEnabled()
        {
            using (Logger.CallEnder e = LOG.InfoCall("RunAPIForRDSInstancePublicAccessEnabled"))
            {
                try
                {

                    ModifyDBInstanceRequest request = new ModifyDBInstanceRequest
                    {
                        DBInstanceIdentifier = DBInstanceIdentifier,
                        PubliclyAccessible = true,
                        ApplyImmediately = true
                    };

                    _client.ModifyDBInstance(request);

                }
                catch (Exception exc)
                {
                    throw exc;
                }
            }
        }

        /// <summary>
        /// Maps the third part of the instance name to an SDK region. Matching is exact and
        /// case-sensitive against the upper-case labels below, so a lower-case or unlisted region
        /// falls through to default, and the null is passed on to the AmazonRDSClient constructor.
        /// </summary>
        RegionEndpoint GetRegionEndPoint(string Region)
        {

            switch(Region)
            {

                case "AP-NORTH-EAST-1":
                    return RegionEndpoint.APNortheast1;
                case "AP-NORTH-EAST-2":
                    return RegionEndpoint.APNortheast2;
                case "AP-SOUTH-EAST-1":
                    return RegionEndpoint.APSoutheast1;
                case "AP-SOUTH-EAST-2":
                    return RegionEndpoint.APSoutheast2;
                case "CN-NORTH-1":
                    return RegionEndpoint.CNNorth1;
                case "EU-CENTRAL-1":
                    return RegionEndpoint.EUCentral1;
                case "EU-WEST-1":
                    return RegionEndpoint.EUWest1;
                case "SA-EAST-1":
                    return RegionEndpoint.SAEast1;
                case "US-EAST-1":
                    return RegionEndpoint.USEast1;
                case "US-GOVCLOUD-WEST-1":
                    return RegionEndpoint.USGovCloudWest1;
                case "US-WEST-1":
                    return RegionEndpoint.USWest1;
                case "US-WEST-2":
                    return RegionEndpoint.USWest2;
                case "US-EAST-2":
                    // US-EAST-2 is resolved by system name rather than by a named field.
                    return RegionEndpoint.GetBySystemName("us-east-2");
                default:
                    return null;
            }
        }

        /// <summary>
        /// Undoes an RDS recommendation by enabling public access again or turning Multi-AZ off;
        /// the undo generator only decides whether the call is made.
        /// </summary>
        void UndoOptimizationRDS(IRecommendation r)
        {

            RecommendationExecutionStatus recommendationStatus = new RecommendationExecutionStatus(r);
            BeginStep(recommendationStatus);

            try
            {
                if (r.IsUndoScriptGeneratorProvider)
                {
                    IUndoScriptGenerator gen = ((IUndoScriptGeneratorProvider)r).GetUndoScriptGenerator();
                    if (gen != null)
                    {
                        recommendationStatus.UndoOptimizationException = null;

                        if (r.RecommendationType == MelretroRecommendationType.RDS_INSTANCE_PUBLIC_ACCESS)
                            RunAPIForRDSInstancePublicAccessEnabled();
                        else if (r.RecommendationType == MelretroRecommendationType.RDS_INSTANCE_MULTI_AVAILABILITY)
                            RunAPIForRDSInstanceMultiAvailabilityZoneFailoverUndo();
                    }

                    // These flags are set only when the recommendation is an undo provider and
                    // nothing has thrown, even if its generator was null; otherwise they keep the
                    // values the status started with.
                    recommendationStatus.OptimizationComplete = false;
                    recommendationStatus.OptimizationUndone = true;
                }
            }
            catch (Exception exc)
            {
                // The undo failure is stored and the apply exception is cleared, so the status
                // carries only the failure from this action.
                recommendationStatus.UndoOptimizationException = exc;
                recommendationStatus.OptimizationException = null;
                ExceptionLogger.Log(LOG, "Undo Optimization Exception: ", exc);
            }
            finally
            {
                recommendationStatus.OptimizationInProgress = false;
                EndStep(recommendationStatus);
            }
        }

        /// <summary>
        /// Undo action for RDS_INSTANCE_MULTI_AVAILABILITY: sets MultiAZ to false and applies it
        /// immediately.
        /// </summary>
        void RunAPIForRDSInstanceMultiAvailabilityZoneFailoverUndo()
        {
            using (Logger.CallEnder e = LOG.InfoCall("RunAPIForRDSInstanceMultiAvailabilityZoneFailoverUndo"))
            {
                try
                {

                    ModifyDBInstanceRequest request = new ModifyDBInstanceRequest
                    {
                        DBInstanceIdentifier = DBInstanceIdentifier,
                        MultiAZ = false,
                        ApplyImmediately = true
                    };

                    _client.ModifyDBInstance(request);

                }
                catch (Exception exc)
                {
                    throw exc;
                }
            }
        }

        /// <summary>
        /// Apply action for RDS_INSTANCE_PUBLIC_ACCESS: sets PubliclyAccessible to false for
        /// DBInstanceIdentifier and applies it immediately.
        /// </summary>
        void RunAPIForRDSInstancePublicAccessDisable()
        {
            using (Logger.CallEnder e = LOG.InfoCall("RunAPIForRDSInstancePublicAccessDisable"))
            {
                try
                {

                    ModifyDBInstanceRequest request = new ModifyDBInstanceRequest
                    {
                        DBInstanceIdentifier = DBInstanceIdentifier,
                        PubliclyAccessible = false,
                        ApplyImmediately = true
                    };

                    _client.ModifyDBInstance(request);

                }
                catch (Exception exc)
                {
                    throw exc;
                }
            }
        }

        /// <summary>
        /// Applies one recommendation as T-SQL. The generator's fix script for this connection info
        /// is cut into batches by SQLHelper.SqlParser using "GO", and the batches run in order on
        /// the shared connection. A recommendation with no script generator still gets a step and
        /// is marked complete with no exception.
        /// </summary>
        void Optimize(SqlConnection conn, IRecommendation r)
        {
            RecommendationExecutionStatus recommendationStatus = new RecommendationExecutionStatus(r);
            BeginStep(recommendationStatus);
            try
            {
                if (r.IsScriptGeneratorProvider)
                {
                    IScriptGenerator gen = ((IScriptGeneratorProvider)r).GetScriptGenerator();
                    if (gen != null)
                    {
                        recommendationStatus.OptimizationException = null;
                        RunBatches(conn, r, SQLHelper.SqlParser(gen.GetTSqlFix(config.ConnectionInfo), "GO"));
                    }
                }
            }
            catch (Exception exc)
            {
                // After a failed batch, the later batches of this recommendation are skipped;
                // batches that already ran are not rolled back here.
                recommendationStatus.OptimizationException = exc;
                recommendationStatus.UndoOptimizationException = null;
                ExceptionLogger.Log(LOG, "Optimize Exception: ", exc);
            }
            finally
            {
                recommendationStatus.OptimizationComplete = true;
                recommendationStatus.OptimizationUndone = false;
                recommendationStatus.OptimizationInProgress = false;
                EndStep(recommendationStatus);
            }
        }

        /// <summary>
        /// Same flow as Optimize, but with the script from GetTSqlUndo; on success the status is
        /// marked undone instead of complete.
        /// </summary>
        void UndoOptimization(SqlConnection conn, IRecommendation r)
        {
            RecommendationExecutionStatus recommendationStatus = new RecommendationExecutionStatus(r);
            BeginStep(recommendationStatus);

            try
            {
                if (r.IsUndoScriptGeneratorProvider)
                {
                    IUndoScriptGenerator gen = ((IUndoScriptGeneratorProvider)r).GetUndoScriptGenerator();
                    if (gen != null)
                    {
                        recommendationStatus.UndoOptimizationException = null;
                        RunBatches(conn, r, SQLHelper.SqlParser(gen.GetTSqlUndo(config.ConnectionInfo), "GO"));
                    }

                    // As in UndoOptimizationRDS, these flags are reached only when no batch threw.
                    recommendationStatus.OptimizationComplete = false;
                    recommendationStatus.OptimizationUndone = true;
                }
            }
            catch (Exception exc)
            {
                recommendationStatus.UndoOptimizationException = exc;
                recommendationStatus.OptimizationException = null;
                ExceptionLogger.Log(LOG, "Undo Optimization Exception: ", exc);
            }
            finally
            {
                recommendationStatus.OptimizationInProgress = false;
                EndStep(recommendationStatus);
            }
        }
        
        /// <summary>
        /// Runs the batches one at a time on the caller's connection, without a transaction. Null
        /// or empty lists return before the connection is checked. A cancel seen before a batch
        /// returns quietly, leaving earlier batches applied and skipping the rest.
        /// </summary>
        void RunBatches(SqlConnection conn, IRecommendation r, List<StringBuilder> batches)
        {
            if (batches == null)
                return;
            if (batches.Count <= 0)
                return;

            int cnt = 0;

            SQLHelper.CheckConnection(conn);

            try
            {
                foreach (StringBuilder batch in batches)
                {
                    if (IsCancelled)
                        return;

                    // cnt is zero only for the first batch, so the SET header is prepended once;
                    // SET options run in a batch stay in effect for later batches on the same
                    // session.
                    RunBatch(conn, batch, 0 == cnt++);
                }
            }
            catch (Exception exc)
            {
                // Logged and rethrown, so Optimize or UndoOptimization records the failure on the
                // recommendation's status.
                ExceptionLogger.Log(LOG, "RunBatches Failed Exception: ", exc);
                throw exc;
            }
        }

        /// <summary>
        /// Executes one batch, skipping null or empty ones, and publishes the command as active
        /// while it runs so Cancel can interrupt it.
        /// </summary>
        void RunBatch(SqlConnection conn, StringBuilder batch, bool includeHeader)
        {
            if (batch == null)
                return;
            if (batch.Length <= 0)
                return;

            // Don't allow implicit transaction to be on, exclude the stuff currently excluded in
            // analysis as well, also need to   set query timeout to 20 seconds for now so
            // a block can be timed out and retried, need to check it for success before
            // just commit, so we can retry as needed.
            string cmdText = includeHeader ? " set lock_timeout 20000; \r\n set implicit_transactions off; \r\n set language us_english; \r\n set cursor_close_on_commit off; \r\n set query_governor_cost_limit 0; \r\n set numeric_roundabort off; \r\n set deadlock_priority low; \r\n set nocount on; \r\n" + batch.ToString() : batch.ToString();

            // The logged text includes the header when there is one, so the log shows exactly what
            // is sent to the server.
            LOG.Info("Executing optimization batch: ", cmdText);

            using (SqlCommand cmd = new SqlCommand(cmdText, conn))
            {
                SetActiveCommand(cmd);

                try
                {
                    // Zero removes the client-side time limit; the header's lock_timeout of 20000
                    // ms still ends any single wait on a lock after 20 seconds.
                    cmd.CommandTimeout = 0;
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
                finally
                {
                    // Cleared in finally, before the command is disposed, so CancelActiveCommand
                    // never reaches a finished command.
                    SetActiveCommand(null);
                }
            }
        }

        /// <summary>
        /// Transactional form of RunBatches: every batch runs inside one ReadUncommitted
        /// transaction, which is committed only after all batches succeed. On cancel it rolls back
        /// and returns without an exception; on a failing batch it rolls back and rethrows.
        /// </summary>
        void RunBatchesWithinTransactions(SqlConnection conn, IRecommendation r, List<StringBuilder> batches)
        {
            if (batches == null)
                return;
            if (batches.Count <= 0)
                return;

            int cnt = 0;

            SQLHelper.CheckConnection(conn);

            // The transaction is disposed when this block ends, including on the early return
            // after a cancel.
            using (SqlTransaction tran = conn.BeginTransaction(IsolationLevel.ReadUncommitted))
            {
                try
                {
                    foreach (StringBuilder batch in batches)
                    {
                        if (IsCancelled)
                        {
                            // Rollback here to be safe, can joust with timeout that may already have done a Rollback.
                            try
                            {
                                tran.Rollback();
                            }
                            catch (Exception eRIC)
                            {
                                ExceptionLogger.Log(LOG, "IsCancelled() tran.Rollback() Exception: ", eRIC);
                            }
                            return;
                        }

                        // As in RunBatches, only the first batch gets the SET header.
                        RunBatchWithinTransaction(conn, tran, batch, 0 == cnt++);
                    }
                }
                catch (Exception exc)
                {
                    ExceptionLogger.Log(LOG, "RunBatches Transaction Failed Exception: ", exc);

                    // Rollback here asap to free locks, because say we over run a transaction or hit some bug it 
                    // is no longer safe to continue.  Rollback should be faster than commit anyway.
                    try
                    {
                        tran.Rollback();
                    }
                    catch (Exception excR)
                    {
                        ExceptionLogger.Log(LOG, "RunBatches Rollback Failed Exception: ", excR);
                    }
                    
                    throw exc;
                }

                // never run into trouble doing a commit unless there is something wrong with the connection like
                // unsufficient permissions or a loss of connection.  If we need to roll back to respond gracefully
                // to user cancel we can create a new variant of a retry, that will roll back within a try catch statement
                // and we do not need to worry about that here (really we never did worry about it here it was just
                // wrapped in the same structure as above).

                try
                {
                    // Always commit, so we have a chance of applying autocommitted items like adjusting batch size.
                    tran.Commit();
                }
                catch (Exception exc)
                {
                    ExceptionLogger.Log(LOG, "RunBatches Commit Failed Exception: ", exc);
                    throw;
                }
            }
        }

        /// <summary>
        /// Same as RunBatch, except that the command is enlisted in tran.
        /// </summary>
        void RunBatchWithinTransaction(SqlConnection conn, SqlTransaction tran, StringBuilder batch, bool includeHeader)
        {
            if (batch == null )
                return;
            if (batch.Length <= 0)
                return;

            // Don't allow implicit transaction to be on, exclude the stuff currently excluded in
            // analysis as well, also need to   set query timeout to 20 seconds for now so
            // a block can be timed out and retried, need to check it for success before
            // just commit, so we can retry as needed.
            string cmdText = includeHeader ? " set lock_timeout 20000; \r\n set implicit_transactions off; \r\n set language us_english; \r\n set cursor_close_on_commit off; \r\n set query_governor_cost_limit 0; \r\n set numeric_roundabort off; \r\n set deadlock_priority low; \r\n set nocount on; \r\n" + batch.ToString() : batch.ToString();

            LOG.Info("Executing optimization batch: ", cmdText);

            // ADO.NET requires a command on a connection with a pending local transaction to carry
            // that transaction, so tran is passed here.
            using (SqlCommand cmd = new SqlCommand(cmdText, conn, tran))
            {
                SetActiveCommand(cmd);

                try
                {
                    cmd.CommandTimeout = 0;
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
                finally
                {
                    SetActiveCommand(null);
                }
            }
        }

        /// <summary>
        /// Publishes or clears the command under the lock, so CancelActiveCommand never sees it
        /// change partway through.
        /// </summary>
        void SetActiveCommand(SqlCommand cmd)
        {
            lock (_lockActiveCommand)
            {
                _activeCommand = cmd;
            }
        }

        /// <summary>
        /// Called from Cancel, which may run on a different thread from the one executing the
        /// command. Errors from SqlCommand.Cancel are logged and swallowed, so Cancel still reports
        /// OptimizationCancel.
        /// </summary>
        void CancelActiveCommand()
        {
            lock (_lockActiveCommand)
            {
                try
                {
                    // Null means no command is executing, for example between batches; the cancel
                    // flag alone then stops the work.
                    if (_activeCommand != null)
                    {
                        _activeCommand.Cancel();
                    }
                }
                catch (Exception exc)
                {
                    ExceptionLogger.Log(LOG, "OptimizationEngine.CancelActiveCommand() Exception:", exc);
                }
            }
        }
    }
}
