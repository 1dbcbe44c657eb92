using System;
using System.Collections.Generic;
using System.Diagnostics;
using BBS.TracerX;
using Melretro.BelreTor.Common;
using Melretro.BelreTor.Common.Configuration;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    using Snapshot = Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots.Snapshot;

    /// <summary>
    /// Base of every collector: its schedule (a run every interval seconds, at most max runs, no
    /// limit for 0), the Run wrapper that times and counts each run, and the snapshots and
    /// exceptions the runs leave.
    /// </summary>
    internal abstract class BaseCollector : ICollector
    {
        private static Logger _logX = Logger.GetLogger("BaseCollector");

        private readonly int _interval;
        private readonly int _max;
        private readonly List<Exception> _exceptions = new List<Exception>();

        /// <summary>
        /// Set once the collector gives up: it is never due again.
        /// </summary>
        protected bool _dead;

        #region construction

        protected BaseCollector() { }

        protected BaseCollector(int interval, int max)
        {
            _interval = interval;
            _max = max;
        }

        #endregion

        #region properties

        public SqlConnectionInfo ConnectionInfo { get; set; }

        public string ServerName
        {
            get { return ConnectionInfo == null ? null : ConnectionInfo.InstanceName; }
        }

        public List<Snapshot> Snapshots { get; } = new List<Snapshot>();

        public int ExecutionCount { get; private set; }

        /// <summary>
        /// Milliseconds the last run took.
        /// </summary>
        public long LastExecutionDuration { get; private set; }

        public DateTime NextTimeToExecute { get; private set; } = DateTime.MinValue;

        public bool IsTimeToExecute
        {
            get { return !_dead && (_max <= 0 || ExecutionCount < _max) && DateTime.Now >= NextTimeToExecute; }
        }

        public bool HasException
        {
            get { return _exceptions.Count > 0; }
        }

        /// <summary>
        /// The collector ran and nothing failed.
        /// </summary>
        public bool IsDataValid
        {
            get { return ExecutionCount > 0 && !HasException; }
        }

        public string ClassName
        {
            get { return GetNonObfuscatedClassName(); }
        }

        #endregion

        #region methods

        public abstract string GetNonObfuscatedClassName();

        /// <summary>
        /// One run: an exception that escapes it is kept, and the next run is due interval seconds
        /// after this one ends.
        /// </summary>
        public void Run(CollectorState state)
        {
            using (_logX.DebugCall(ClassName + ".Run"))
            {
                Stopwatch watch = Stopwatch.StartNew();
                try
                {
                    RunInternal(state);
                }
                catch (Exception ex)
                {
                    HandleError(ClassName + ".Run", ex);
                }
                LastExecutionDuration = watch.ElapsedMilliseconds;
                ExecutionCount++;
                NextTimeToExecute = DateTime.Now.AddSeconds(_interval);
            }
        }

        protected abstract void RunInternal(CollectorState state);

        public IEnumerable<Exception> GetExceptions()
        {
            return _exceptions;
        }

        protected void AddException(Exception ex)
        {
            _exceptions.Add(ex);
        }

        /// <summary>
        /// Keeps the exception inside one whose message is the format given, with the exception's
        /// message as its argument.
        /// </summary>
        protected void AddException(string format, Exception ex)
        {
            AddException(new Exception(string.Format(format, ex.Message), ex));
        }

        protected void HandleError(string where, Exception ex)
        {
            ExceptionLogger.Log(_logX, where + " Exception:", ex);
            AddException(ex);
        }

        protected bool IsDead()
        {
            return _dead;
        }

        protected void LogInfo(string message)
        {
            _logX.InfoFormat("{0}: {1}", ClassName, message);
        }

        protected void LogDebug(string message)
        {
            _logX.DebugFormat("{0}: {1}", ClassName, message);
        }

        #endregion
    }
}
