/*
 * Base for analyzers that each run one SQL batch and interpret its result. Run picks the server
 * kind, binds @azure, @aws and @dbname, executes the batch on the shared connection and passes the
 * reader to the subclass's CommandComplete, which fills the snapshots list. A SqlException from
 * running the batch triggers one retry on a fresh connection. Other failures reach an outer
 * handler that logs them, checks the connection and records them. Exceptions, recommendations and
 * snapshots accumulate on the instance until a Clear method empties them.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.BelreTor.Common.Recommendations;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.BelreTor.AnalysisEngine.Properties;
using Melretro.BelreTor.AnalysisEngine.Batches;
using BBS.TracerX;
using Melretro.BelreTor.Common;


namespace Melretro.BelreTor.AnalysisEngine.DBObject.Analyzers
{
    using Snapshot = Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots.Snapshot;

    internal abstract class BaseDBOAnalyzer
    {
        /// <summary>
        /// Static, so every analyzer instance and subclass writes to the same logger.
        /// </summary>
        private static Logger _logX = Logger.GetLogger("BaseDBOAnalyzer");

        /// <summary>
        /// Set only by CancelRequested and never reset here, so once cancelled an instance stays
        /// cancelled.
        /// </summary>
        private bool _isCancelled;

        private string _cmdText = string.Empty;
        private string _className;

        protected SqlConnection _conn;

       
        protected SQLSchemaNameHelper _ssnh;


        private List<IRecommendation> _recommendations = new List<IRecommendation>();
        /// <summary>
        /// Built with Max_RecommendationsPerType. AddRecommendation asks it Allow before accepting
        /// a recommendation and calls Add after.
        /// </summary>
        private RecommendationCountHelper _counter = new RecommendationCountHelper(Settings.Default.Max_RecommendationsPerType);

        private List<Exception> _exceptions = new List<Exception>();
        private object _lockExceptions = new object();

        private CommonSettings _server;
      


        /// <summary>
        /// The only constructor that creates the snapshots list. The parameterless one leaves the
        /// list, connection, helper and command text unset.
        /// </summary>
        protected BaseDBOAnalyzer(String cmdText, SqlConnection conn, SQLSchemaNameHelper ssnh) : this()
        {
            _ssnh = ssnh;
            _conn = conn;
            _cmdText = cmdText;
            snapshots = new List<Snapshot>();
        }
       
        protected BaseDBOAnalyzer()
        {
        }
        #region Cancellable
        protected bool IsCancelled
        {
            get { return _isCancelled; }
        }
      
        /// <summary>
        /// Each analyzer here calls this before its interpreter's try block, so the exception
        /// leaves CommandComplete and is handled by Run.
        /// </summary>
        protected void CheckCancelled()
        {
            if (IsCancelled) ThrowOperationCancelled();
        }
       
        /// <summary>
        /// Has the EventHandler shape so it can be subscribed to a cancel event. It only sets the
        /// flag, and work stops when a subclass next calls CheckCancelled.
        /// </summary>
        internal virtual void CancelRequested(object sender, EventArgs args)
        {
            _logX.Debug("Cancel event received");
            _isCancelled = true;
        }

        #endregion

        #region Logging

        protected List<Snapshot> snapshots;

        /// <summary>
        /// Computed once and cached: the runtime type name, or ToString() if reading the type
        /// fails.
        /// </summary>
        public string ClassName
        {
            get
            {
                if (_className != null) return _className;
                string assignedName = ToString();

                try
                {
                    assignedName = this.GetType().Name;
                }
                catch
                {
                }

                return _className = assignedName;
            }
        }

        protected virtual void LogInfo(String msg)
        {
            _logX.InfoFormat("{0} - {1}", ClassName, msg);
        }

        protected virtual void LogDebug(string msg)
        {
            _logX.DebugFormat("{0} - {1}", ClassName, msg);
        }

        protected virtual Logger LOG
        {
            get { return _logX; }
        }

        #endregion

        /// <summary>
        /// Returns the live list rather than a copy, so snapshots added later show up in it.
        /// </summary>
        public List<Snapshot> GetSnapshots()
        {
            return snapshots;
        }

        #region Analysis

        public void Run()
        {
            _server = CommonSettings.Default;
            _server.FindCloudServer(_ssnh.Info.InstanceName);

            using (_logX.DebugCall(String.Format("{0}.Run", ClassName)))
            {
                try
                {
                    SQLHelper.CheckConnection(_conn);

                    using (SqlCommand cmd = new SqlCommand(_cmdText, _conn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        // Azure gets @azure=1, @aws=0 and @dbname master. Amazon gets @aws=1,
                        // @azure=0 and tempdb. Any other server, or null settings, gets both flags
                        // 0 and tempdb. Azure is tested first, so it wins if both flags are set.
                        if (_server != null)
                        {
                            if (_server.IsAzureServer)
                            {
                                cmd.Parameters.Add(new SqlParameter("@azure", 1));
                                // The cast to object matters. A bare constant 0 converts
                                // implicitly to SqlDbType, so new SqlParameter(name, 0) would bind
                                // the SqlDbType overload instead of the value. A literal 1 has no
                                // such conversion.
                                cmd.Parameters.Add(new SqlParameter("@aws", (object)0));
                                cmd.Parameters.Add(new SqlParameter("@dbname", "master"));
                            }
                            else if (_server.IsAmazonServer)
                            {
                                cmd.Parameters.Add(new SqlParameter("@azure", (object)0));
                                cmd.Parameters.Add(new SqlParameter("@aws", 1));
                                cmd.Parameters.Add(new SqlParameter("@dbname", "tempdb"));
                            }
                            else
                            {
                                cmd.Parameters.Add(new SqlParameter("@azure", (object)0));
                                cmd.Parameters.Add(new SqlParameter("@aws", (object)0));
                                cmd.Parameters.Add(new SqlParameter("@dbname", "tempdb"));

                            }
                        }
                        else
                        {
                            cmd.Parameters.Add(new SqlParameter("@azure", (object)0));
                            cmd.Parameters.Add(new SqlParameter("@aws", (object)0));
                            cmd.Parameters.Add(new SqlParameter("@dbname", "tempdb"));
                        }
                        cmd.CommandTimeout = BatchConstants.DefaultCommandTimeout;
                        try
                        {
                            // CommandComplete must consume the reader here, because the reader is
                            // closed and disposed right after.
                            using (SqlDataReader datareader = cmd.ExecuteReader())
                            {
                                CommandComplete(datareader);
                                datareader.Close();
                            }
                        }
                        catch (SqlException finalex)
                        {
                            // Only a SqlException raised inside this try gets the retry. Other
                            // exceptions, including OperationCanceledException from
                            // CheckCancelled, skip it and reach the outer catch.
                            Melretro.BelreTor.Common.ExceptionLogger.Log(_logX, ClassName + ".Run() Exception ", finalex);

                            RecoverFromSqlException(cmd, finalex);
                        }
                    }
                }
                catch (Exception finalex)
                {
                    // HandleError logs the failure and checks the connection. The stored wrapper
                    // names the failure and keeps the original as its InnerException.
                    this.HandleError(ClassName + ".Run Exception ", finalex);
                    this.AddException("Failed to run database object analyzer.", finalex);
                }
            }
        }

        /// <summary>
        /// Logs under the runtime type name, falling back to ToString(), and then calls
        /// RecoverFromError.
        /// </summary>
        protected virtual void HandleError(string msg, Exception ex)
        {
            using (_logX.DebugCall(String.Format("{0}.HandleError", ClassName)))
            {
                string className = ToString();

                try
                {
                    className = this.GetType().Name;
                }
                catch
                {
                }

                Melretro.BelreTor.Common.ExceptionLogger.Log(_logX, String.Format("{0} - {1}", className, msg), ex);

                RecoverFromError(ex);
            }
        }

        /// <summary>
        /// Called with the reader from Run or, after a SqlException, from the recovery retry on a
        /// new connection.
        /// </summary>
        protected abstract void CommandComplete(SqlDataReader rd);

       
        private void RecoverFromSqlException(SqlCommand cmdParm, SqlException sqlEx)
        {
            using (_logX.InfoCall(String.Format("{0}.RecoverFromSqlException({1})", ClassName, sqlEx.Message)))
            {
                if (cmdParm == null) return;

                try
                {
                    // The retry opens a new connection from the stored connection string. _conn is
                    // left as it was, and the new connection is disposed once the reader is done.
                    using (SqlConnection _newConn = new SqlConnection(_ssnh.Info.ConnectionString))
                    {
                        _newConn.Open();
                        _logX.Info(ClassName + " - Recovery connection created.");

                        using (SqlCommand cmd = new SqlCommand(_cmdText, _newConn))
                        {
                            cmd.CommandType = System.Data.CommandType.Text;
                            cmd.CommandTimeout = BatchConstants.DefaultCommandTimeout;
                            // Each parameter is cloned because one SqlParameter cannot belong to
                            // two SqlParameterCollections; adding the original would throw
                            // ArgumentException.
                            foreach (ICloneable parameter in cmdParm.Parameters) cmd.Parameters.Add(parameter.Clone());
                            _logX.Info(ClassName + " - Recovery command created.");

                            using (SqlDataReader datareader = cmd.ExecuteReader())
                            {
                                _logX.Info(ClassName + " - Recovery command executed.");
                                CommandComplete(datareader);
                                _logX.Info(ClassName + " - Recovery success!");
                                datareader.Close();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Melretro.BelreTor.Common.ExceptionLogger.Log(_logX, ClassName + ".RecoverFromSqlException() Exception ", ex);

                    this.AddException(sqlEx); //Don't add the new exception, as it is the recovery attempt.
                }
            }
        }

        /// <summary>
        /// Only re-checks _conn through SQLHelper.CheckConnection. A failure there is logged and
        /// swallowed, so it does not escape HandleError.
        /// </summary>
        protected virtual void RecoverFromError(Exception ex)
        {
            using (_logX.InfoCall(String.Format("RecoverFromError({0})", ex == null ? String.Empty : ex.Message)))
            {
                try
                {
                    SQLHelper.CheckConnection(_conn);
                }
                catch (Exception exi)
                {
                    _logX.Info(String.Format("Recovery failed exception: {0}", exi.Message));
                }
            }
        }

        #endregion


        #region Message Management

        public virtual IEnumerable<IRecommendation> GetRecommendations()
        {
            return _recommendations;
        }

        public virtual IEnumerable<Exception> GetExceptions()
        {

            // The lock covers only creating the wrapper. ReadOnlyCollection wraps the live list,
            // so later AddException and ClearExceptions calls show through it.
            lock (_lockExceptions)
            {
                return new System.Collections.ObjectModel.ReadOnlyCollection<Exception>(_exceptions);
            }

        }

        public virtual void ClearRecommendations()
        {
            _recommendations.Clear();
        }

        public virtual void ClearSnapshots()
        {
           snapshots.Clear();
        }

        public virtual void ClearExceptions()
        {
            lock (_lockExceptions)
            {
                _exceptions.Clear();
            }
        }

        protected void ThrowOperationCancelled()
        {
            throw new OperationCanceledException();
        }

        protected void AddException(String msg)
        {
            AddException(msg, null);
        }

        /// <summary>
        /// Throwing and catching gives the wrapper a filled-in stack trace before it is stored. e
        /// becomes its InnerException and is null in the message-only overload.
        /// </summary>
        protected void AddException(String msg, Exception e)
        {
            try
            {
                throw new Exception(msg, e);
            }
            catch (Exception ex)
            {
                this.AddException(ex);
            }
        }

        protected void AddException(Exception ex)
        {
            lock (_lockExceptions)
            {
                _exceptions.Add(ex);
            }
        }

        
        /// <summary>
        /// Accepts r only if it is not null, the per-type counter allows it, and the per-analyzer
        /// cap is not reached; rejected ones are only logged. A cap of 0 or less turns that cap
        /// off. With a cap of 3, a fourth recommendation is dropped and logged.
        /// </summary>
        protected void AddRecommendation(IRecommendation r)
        {
            if (r == null) return;

            if (!_counter.Allow(r))
            {
                _logX.InfoFormat("Recommendation Limit Exceeded:{0} - {1}", r.ID, r.FindingText);
                return;
            }

            if (Settings.Default.Max_RecommendationsPerAnalyzer > 0)
            {
                if (_recommendations.Count >= Settings.Default.Max_RecommendationsPerAnalyzer)
                {
                    using (_logX.InfoCall(string.Format("{0}.AddRecommendation() limit of {1} encountered", ClassName, Settings.Default.Max_RecommendationsPerAnalyzer)))
                    {
                        _logX.InfoFormat("Recommendation being thrown away due to limit of {0} recommendations", Settings.Default.Max_RecommendationsPerAnalyzer);
                        _logX.InfoFormat("Recommendation:{0} - {1}", r.ID, r.FindingText);
                    }
                    return;
                }
            }

            // The counter is updated only after both checks pass, so dropped recommendations do
            // not use up the per-type allowance.
            _counter.Add(r);
            _recommendations.Add(r);
        }

     
        #endregion

         /// <summary>
         /// On Amazon or Azure the helper resolves the schema from the reader's ObjectID column and
         /// the current database name. Otherwise the schema is read directly from the column named
         /// by propertyName, "Schema" by default. The reader therefore needs the column that
         /// matches the server kind.
         /// </summary>
         protected string GetSchemaName(SqlDataReader datareader,string propertyName = "Schema")
        {
            string schemaName = String.Empty;
            if (_ssnh.Info.IsAmazon || _ssnh.Info.IsAzure)
            {
                schemaName = _ssnh.GetSchemaName(datareader.ToLong("ObjectID"), _ssnh.Info.DatabaseName);
            }
            else
            {
                schemaName = datareader.ToString(propertyName);
            }
            return schemaName;
        }
    }
}
