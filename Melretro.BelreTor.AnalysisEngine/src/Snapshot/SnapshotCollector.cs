/*
 * Runs a three-phase performance collection against one SQL Server instance and turns the results
 * into current values and metrics. Start calls SetOptions, StartupCollection, IntervalCollection
 * and ShutdownCollection in that order, checking the cancel flag between phases. StartupCollection
 * builds the three collector lists from iterator methods that choose collectors by the RealTime
 * request and by whether the server is flagged Azure, Amazon or Linux. Each new collector is
 * stored in a property as it is yielded, so later lists can reuse the same instance. RunCollectors
 * moves each collector's snapshots into the list for its phase, and the interval loop sleeps until
 * the earliest next due time or until Stop or Cancel signals the shared wait handle.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Threading;

using BBS.TracerX;

using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.State;
using Melretro.BelreTor.Common.Values;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Metrics;
using Melretro.BelreTor.AnalysisEngine.Cancel;
using Melretro.BelreTor.AnalysisEngine.Snapshot.Analyzers;
using Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors;
using Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors.CloudCollectors;
using Melretro.BelreTor.AnalysisEngine.Snapshot.SQL;
using Melretro.BelreTor.Common;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot
{
    using Snapshot = Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots.Snapshot;

    /// <summary>
    /// Collects snapshot/trend information for the specified sql server instance.
    /// </summary>
    internal class SnapshotCollector : IDisposable, ICancelable
    {
        /// <summary>
        /// One logger shared by all instances; the static SqlConnection_InfoMessage handler also
        /// writes to it.
        /// </summary>
        private static Logger _logX = Logger.GetLogger("SnapshotCollector");

        /// <summary>
        /// Set only by Cancel and cleared only by Start. It is checked between phases, on each
        /// interval pass and before each collector in RunCollectors.
        /// </summary>
        private bool _cancel = false;

        /// <summary>
        /// Manual-reset, so once Stop sets it every later wait in the interval loop returns at
        /// once, until StartupCollection resets it for a new run.
        /// </summary>
        private EventWaitHandle _stopEvent = new EventWaitHandle(false, 
            EventResetMode.ManualReset);

        private bool _isDisposed = false;

        /// <summary>
        /// Earliest NextTimeToExecute reported by the last RunCollectors pass; the interval loop
        /// turns it into its sleep length. SetOptions sets it to the current time, which is also
        /// the seed for startup and shutdown passes.
        /// </summary>
        private DateTime _nextRun = DateTime.Now;
        /// <summary>
        /// Moment the interval phase must end, set by SetOptions as the current time plus
        /// Options.TotalMinutes.
        /// </summary>
        private DateTime _endTime = DateTime.Now;

        /// <summary>
        /// The three lists stay null until StartupCollection materializes them. RunCollectors and
        /// GetExceptions both treat a null list as empty.
        /// </summary>
        private List<ICollector> _startupCollectors;
        private List<ICollector> _intervalCollectors;
        private List<ICollector> _shutdownCollectors;
        /// <summary>
        /// Holds phase-level failures recorded through AddException. GetExceptions also appends
        /// collector exceptions to this same list.
        /// </summary>
        private List<Exception> _exceptions = new List<Exception>();

        #region properties

        /// <summary>
        /// Recreated empty by each StartupCollection. RunCollectors fills it when its snapshotType
        /// argument is false.
        /// </summary>
        public List<Snapshot> StartupSnapshots { get; private set; }

        /// <summary>
        /// Filled by RunCollectors when snapshotType is null, which only the interval loop passes.
        /// </summary>
        public List<Snapshot> IntervalSnapshots { get; private set; }

        /// <summary>
        /// Filled by RunCollectors when snapshotType is true, which only ShutdownCollection passes.
        /// </summary>
        public List<Snapshot> ShutdownSnapshots { get; private set; }

        /// <summary>
        /// Seeds Current at startup and becomes Current again if the run is cancelled during
        /// shutdown.
        /// </summary>
        public SnapshotValues Previous { get; set; }

        /// <summary>
        /// Created from Previous in StartupCollection and filled by UpdateCurrentValues at the end
        /// of a shutdown that was not cancelled.
        /// </summary>
        public SnapshotValues Current { get; private set; }

        public SnapshotMetrics Metrics { get; private set; }

        public SnapshotCollectorOptions Options { get; set; }

        /// <summary>
        /// Read from the server at startup and copied into Current. Its text also decides
        /// _server.IsLinux.
        /// </summary>
        public string SQLVersionString { get; set; }

        #region WMI Collectors

        /// <summary>
        /// Each collector property is null until the iterator that creates it is enumerated, and it
        /// stays null when the mode or server kind skips it. Readers must check it for null or use
        /// IsValid.
        /// </summary>
        public WMIComputerSystemCollector WMIComputerSystemCollector { get; private set; }

        public WMIProcessCollector WMIProcessCollector { get; private set; }

        public WMIProcessorCollector WMIProcessorCollector { get; private set; }

        public WMIPerfOSSystemCollector WMIPerfOSSystemCollector { get; private set; }

        public WMIPerfOSProcessorCollector WMIPerfOSProcessorCollector { get; private set; }

        public WMINetworkInterfaceCollector WMINetworkInterfaceCollector { get; private set; }

        public WMITCPCollector WMITCPCollector { get; private set; }

        public WMITCPv4Collector WMITCPv4Collector { get; private set; }

        public WMITCPv6Collector WMITCPv6Collector { get; private set; }

        public WMINetworkRedirectorCollector WMINetworkRedirectorCollector { get; private set; }

        public SampledServerResourcesCollector SampledServerResourcesCollector { get; private set; }

        public NUMANodeCountersCollector NUMANodeCountersCollector { get; private set; }

        public ServerPropertiesCollector ServerPropertiesCollector { get; private set; }

        public WMIPageFileCollector WMIPageFileCollector { get; private set; }

        public WMIPerfDiskLogicalDiskCollector WMIPerfDiskLogicalDiskCollector { get; private set; }

        public WMIPerfDiskPhysicalDiskCollector WMIPerfDiskPhysicalDiskCollector { get; private set; }

        public DatabaseInfoSnapshotCollector DatabaseInfoSnapshotCollector { get; private set; }

        public WMIVolumeCollector WMIVolumeCollector { get; private set; }

        public WMIPerfOSMemoryCollector WMIPerfOSMemoryCollector { get; private set; }

        public WMIEncryptableVolumeCollector WMIEncryptableVolumeCollector { get; private set; }

        public WMIBiosCollector WMIBiosCollector { get; private set; }

        public WMIServiceCollector WMIServiceCollector { get; private set; }

        public WorstIndexFillFactorCollector WorstIndexFillFactorCollector { get; private set; }

        public BlockingProcessCollector BlockingProcessCollector { get; private set; }

        public TransactionCollector TransactionCollector { get; private set; }

        public LongRunningJobsCollector LongRunningJobsCollector { get; private set; }

        public DeadlockCollector DeadlockCollector { get; private set; }

        public WMIPhysicalMemoryCollector WMIPhysicalMemoryCollector { get; private set; }

        public ServerConfigurationCollector ServerConfigurationCollector { get; private set; }
        
        public AzureQueryStoreDefaultsChangedCollector AzureQueryStoreDefaultsChangedCollector { get; private set; }

        public WaitStatsCollector WaitStatsCollector { get; private set; }

        public WaitingBatchesCollector WaitingBatchesCollector { get; private set; }

        public BufferPoolExtIOCollector  BufferPoolExtIOCollector { get; private set; }

        #endregion WMI Collectors

        #region RDS Collectors

        /// <summary>
        /// Assigned only in the Full startup list, and only when _server is flagged as an Amazon
        /// server.
        /// </summary>
        public RDSDBInstanceCollector RDSDBInstanceCollector { get; private set; }
        public RDSCPUUtilizationCollector RDSCPUUtilizationCollector { get; private set; }
        public RDSInstanceDiskLatencyCollector RDSInstanceDiskLatencyCollector { get; private set; }
        public RDSInstanceStorageFreeCollector RDSInstanceStorageFreeCollector { get; private set; }
        public RDSDiskQueueDepthCollector RDSDiskQueueDepthCollector { get; private set; }

        #endregion RDS Collectors

        #endregion properties

        /// <summary>
        /// Must run before StartupCollection, which reads Options, _endTime and _server.
        /// </summary>
        public void SetOptions(SnapshotCollectorOptions ops)
        {
            this.Options = ops;
            // Turns on MARS in the caller's connection info object, so every connection opened
            // from it in this class allows several active result sets.
            this.Options.ConnectionInfo.MultipleActiveResultSets = true;

            _nextRun = DateTime.Now;
            // For example, TotalMinutes of 15 puts the end of the interval phase 15 minutes after
            // this call, whenever StartupCollection actually begins.
            _endTime = DateTime.Now.AddMinutes(ops.TotalMinutes);
            // The cloud and Linux flags on this object decide which collectors the Get*Collectors
            // iterators build.
            _server = CommonSettings.Default;
            _server.FindCloudServer(this.Options.ConnectionInfo.InstanceName);
        }

        /// <summary>
        /// Opens one connection for the startup phase, checks its prerequisites, builds all three
        /// collector lists and runs the startup list. Any failure is recorded through AddException
        /// instead of being thrown.
        /// </summary>
        public void StartupCollection()
        {
            using (Logger.CallEnder logX = _logX.InfoCall("SnapshotCollector.StartupCollection()"))
            {
                SqlConnection conn = null;
                ServerVersion ver;

                StartupSnapshots = new List<Snapshot>();
                IntervalSnapshots = new List<Snapshot>();
                ShutdownSnapshots = new List<Snapshot>();

                _logX.InfoFormat("EndTime:{0}  TotalMinutes:{1}", _endTime, Options.TotalMinutes);
                this.Options.UpdateState(AnalysisStateType.InProcess, "Starting performance counter collection...", 0, 100);

                // A fresh Current and Metrics per run, so values from an earlier run on this
                // instance do not carry over.
                this.Current = new SnapshotValues(this.Previous);
                this.Metrics = new SnapshotMetrics();
                // Re-arms the manual-reset stop event in case Stop or Cancel set it during an
                // earlier run.
                _stopEvent.Reset();

                _logX.InfoFormat("Connecting to {0}", this.Options.ConnectionInfo.InstanceName);
                this.Options.UpdateState(AnalysisStateType.InProcess, String.Format("Connecting to {0}...", this.Options.ConnectionInfo.InstanceName), 0, 100);

                try
                {
                    conn = SQLHelper.GetConnection(this.Options.ConnectionInfo);
                    
                    conn.InfoMessage += new SqlInfoMessageEventHandler(SqlConnection_InfoMessage);
 
                    ver = this.Options.ConnectionInfo.GetProductVersion(conn);
                    
                    // Without remote WMI, OLE automation must be enabled on the server. Otherwise
                    // an exception is recorded and the method returns before the collector lists
                    // are built.
                    if (!this.Options.ConnectionInfo.UseRemoteWmi &&
                        !SQLHelper.IsOleEnabled(conn))
                    {
                        _logX.Debug("Ole automation is not enabled!");
                        AddException("Snapshot collection cannot be performed without 'Ole automation' being enabled.");
                        return;
                    }

                    SQLVersionString = SQLHelper.GetSqlVersionString(conn);

                    // A version string that contains "windows" in any case leaves IsLinux false;
                    // any other text marks the server as Linux. This flag then steers which
                    // collectors the iterators yield.
                    if (_server != null)
                    {
                        _server.IsLinux = !(SQLVersionString.ToLowerInvariant().Contains("windows"));
                    }

                    _logX.InfoFormat("Connected.  Server version {0}", ver.Version);
                    this.Options.UpdateState(AnalysisStateType.InProcess, String.Format("Connected.  Server version {0}", ver.Version), 0, 100);


                    // Wrapping each iterator in a new List forces it to run now, which is when it
                    // assigns the collector properties. The startup list must be built first,
                    // because the interval and shutdown iterators yield the instances the startup
                    // iterator stored.
                    _startupCollectors = new List<ICollector>(GetStartupCollectors(ver));

                    _intervalCollectors = new List<ICollector>(GetIntervalCollectors(ver));

                    _shutdownCollectors = new List<ICollector>(GetShutdownCollectors(ver));


                    _logX.Info("Running startup collectors...");
                    this.Options.UpdateState(AnalysisStateType.InProcess, "Collecting data...", 0, 100);

                    // The seed is _nextRun from SetOptions, and false sends the snapshots to
                    // StartupSnapshots. The returned due time is discarded, so _nextRun keeps its
                    // SetOptions value for the first shutdown seed.
                    RunCollectors(conn, _startupCollectors, _nextRun, false);

                    _logX.Info("Startup collectors complete.");

                }
                catch (Exception ex)
                {
                    ExceptionLogger.Log(_logX, "SnapshotCollector.StartupCollectors Exception:", ex);
                    AddException("One or more startup collectors failed.", ex);
                }
                finally
                {
                    // The startup connection is closed here whether collection succeeded, failed
                    // or returned early. Later phases open their own connections.
                    if (conn != null)
                        conn.Dispose();
                }
            } // using (logX.InfoCall
        }


        /// <summary>
        /// Runs the interval collectors repeatedly on a fresh connection each pass until the stop
        /// event is set, the end time is near or the run is cancelled. In real-time mode it makes
        /// exactly one pass without waiting.
        /// </summary>
        public void IntervalCollection()
        {
            using (Logger.CallEnder logX = _logX.InfoCall("SnapshotCollector.IntervalCollection()"))
            {
                long sleepFor = 0;
                double totalSecondsToStop;
                double totalSeconds;

                try
                {
                    // Captured once as the progress denominator. totalSeconds is recomputed on
                    // every pass.
                    totalSecondsToStop = (_endTime - DateTime.Now).TotalSeconds;
                    totalSeconds = (_endTime - DateTime.Now).TotalSeconds;

                    // Run collectors until time expires.
                    while (this.Options.IsRealTime || !_stopEvent.WaitOne(TimeSpan.FromSeconds(sleepFor), false))
                    {
                        // The loop condition lets real-time mode skip the wait. Otherwise it waits
                        // up to sleepFor seconds, which is zero on the first pass, and leaves the
                        // loop when Stop or Cancel sets the event.
                        if (_cancel)
                            return;

                        using (var conn = SQLHelper.GetConnection(this.Options.ConnectionInfo))
                        {
                            conn.InfoMessage += new SqlInfoMessageEventHandler(SqlConnection_InfoMessage);

                            _logX.Info("Running interval collectors...");
                            totalSeconds = (_endTime - DateTime.Now).TotalSeconds;
                            // Progress is the share of the interval window already used. For
                            // example, with 600 seconds in all and 150 left, this gives 100 - 25 =
                            // 75.
                            int percentToStop = 100 - (int) ((totalSeconds/totalSecondsToStop)*100);
                            // Once the end time has passed, the figure reaches 100 or more and is
                            // held at 98. The 100 percent state is reported only by
                            // ShutdownCollection.
                            if (percentToStop >= 100)
                            {
                                percentToStop = 98;
                            }
                            this.Options.UpdateState(AnalysisStateType.InProcess, percentToStop, 100);
                            // Seeding with one second before _endTime caps the returned due time
                            // just short of the end, even when no collector is due sooner. A null
                            // snapshotType sends the snapshots to IntervalSnapshots.
                            _nextRun = RunCollectors(conn, _intervalCollectors, _endTime.AddSeconds(-1), null);

                            if (_cancel)
                                return;

                            if (this.Options.IsRealTime) break;

                            // When every collector is already overdue, the next pass is pushed one
                            // second out instead of running again immediately.
                            if (_nextRun <= DateTime.Now) // Don't call collectors everytime in a loop.
                            {
                                _nextRun = DateTime.Now.AddSeconds(1);
                            }

                            // The cast truncates toward zero. A due time 9.7 seconds away gives a
                            // 9 second sleep, and anything under one second becomes 0 and then 1.
                            sleepFor = (long)(_nextRun - DateTime.Now).TotalSeconds;

                            if (sleepFor <= 0) sleepFor = 1;

                            // Ends the phase instead of sleeping past the end time. For example,
                            // with the end 5 seconds away and sleepFor of 9, the loop breaks
                            // without waiting.
                            if (_endTime < DateTime.Now.AddSeconds(sleepFor)) break;

                            _logX.InfoFormat("Interval collectors complete.  Sleep for {0} seconds.  EndTime:{1}", sleepFor, _endTime);
                        }

                    } // while
                }
                catch (Exception ex)
                {
                    ExceptionLogger.Log(_logX, "SnapshotCollector.IntervalCollectors Exception:", ex);
                    AddException("One or more interval collectors failed.", ex);
                }
            } // using
        }

        /// <summary>
        /// Runs the shutdown collectors, then derives Current and Metrics from all collectors.
        /// Progress is reported as 100 percent afterwards, except when a cancel returns early.
        /// </summary>
        public void ShutdownCollection()
        {
            using (Logger.CallEnder logX = _logX.InfoCall("SnapshotCollector.ShutdownCollection()"))
            {
                try
                {
                    // Run the shutdown collectors with a SQL connection.
                    using (var conn = SQLHelper.GetConnection(this.Options.ConnectionInfo))
                    {
                        conn.InfoMessage += new SqlInfoMessageEventHandler(SqlConnection_InfoMessage);

                        _logX.Info("Running shutdown collectors...");
                        // true routes the snapshots to ShutdownSnapshots. Collectors reused from
                        // earlier phases still run only if IsTimeToExecute allows it, unless in
                        // real-time mode.
                        RunCollectors(conn, _shutdownCollectors, _nextRun, true);
                        _logX.Info("Shutdown collectors complete.");

                        // A cancelled run discards the partial values by restoring Previous. The
                        // return also skips the final 100 percent state update.
                        if (this._cancel)
                        {
                            this.Current = this.Previous;
                            return;
                        }

                        // Current values are set before metrics, and both read the collector
                        // properties filled by the phases above.
                        UpdateCurrentValues();

                        UpdateMetrics();
                    }

                }
                catch (Exception ex)
                {
                    ExceptionLogger.Log(_logX, "SnapshotCollector.ShutdownCollectors Exception:", ex);
                    AddException("One or more shutdown collectors failed.", ex);
                }
            } // using
            // Runs after a completed shutdown and after a caught exception, but not after the
            // cancel return above.
            this.Options.UpdateState(AnalysisStateType.InProcess, "Completed data collection.", 100, 100);
        }
        
        /// <summary>
        /// Clearing the flag first lets a collector instance be reused after an earlier cancel. A
        /// Cancel call made before Start is therefore cleared as well.
        /// </summary>
        public void Start(SnapshotCollectorOptions options)
        {
            this._cancel = false;

            using (_logX.InfoCall("SnapshotCollector.Start()"))
            {
                SetOptions(options);
                StartupCollection();

                // Sometimes the Cancel method can be called before SnapshotCollector
                // is in IntervalCollection.
                if (_cancel)
                    return;

                // Each phase returns quietly on its own errors, so only the cancel flag stops the
                // sequence between phases.
                IntervalCollection();

                if (_cancel)
                    return;

                ShutdownCollection();
            }
        }

        /// <summary>
        /// Logs server info messages at debug level. The catch keeps any logging failure from
        /// propagating out of the event into the SqlClient call that raised it.
        /// </summary>
        private static void SqlConnection_InfoMessage(object sender, SqlInfoMessageEventArgs e)
        {
            using (Logger.CallEnder logX = _logX.DebugCall("SqlConnection_InfoMessage()"))
            {
                try
                {
                    _logX.DebugFormat("SqlConnection_InfoMessage - Source:{0}  Message:{1}", e.Source, e.Message);

                    if (e.Errors == null)
                        return;

                    // An error entry is logged again at error level only when its text differs,
                    // ignoring case, from the event message already logged above, so a lone
                    // message is not written twice.
                    foreach (SqlError msg in e.Errors)
                    {
                        if (msg != null)
                            if (String.Compare(msg.Message, e.Message, true) != 0)
                                _logX.ErrorFormat("SqlConnection_InfoMessage() {0}", msg);
                    }

                }
                catch (Exception ex)
                {
                    ExceptionLogger.Log(_logX, "SqlConnection_InfoMessage() Exception:", ex);
                }
            } // using
        }

        /// <summary>
        /// Runs each due collector in the list once, moves its snapshots into the phase list chosen
        /// by snapshotType, and returns the earliest next due time. The caller's nextRun is the
        /// upper bound for that result.
        /// </summary>
        private DateTime RunCollectors(SqlConnection conn, List<ICollector> collectors, 
            DateTime nextRun, bool? snapshotType = false)
        {
            if (collectors == null)
                return nextRun;

            // One state object wrapping the caller's connection is shared by every collector in
            // this pass.
            var state = new Collectors.CollectorState(conn) {
                ConnectionInfo = this.Options.ConnectionInfo
            };

            foreach (ICollector c in collectors)
            {
                if (c != null)
                {
                    // Cancelling between collectors stops the pass and returns the earliest due
                    // time found so far.
                    if (_cancel) return nextRun;

                    // Real-time mode runs every collector regardless of its own schedule.
                    if (c.IsTimeToExecute || this.Options.IsRealTime)
                    {
                        c.ConnectionInfo = this.Options.ConnectionInfo;
                        c.Run(state);

                        if (snapshotType != null)
                        {
                            if ((bool)snapshotType)
                            {
                                ShutdownSnapshots.AddRange(c.Snapshots);
                                // Clearing after copying matters because one instance can sit in
                                // several phase lists; otherwise its snapshots would be added
                                // again when a later phase runs it.
                                c.Snapshots.Clear();
                            }
                            else
                            {
                                StartupSnapshots.AddRange(c.Snapshots);
                                c.Snapshots.Clear();
                            }
                        }
                        else
                        {
                            IntervalSnapshots.AddRange(c.Snapshots);
                            c.Snapshots.Clear();
                        }
                    }
               
                    // Every collector counts toward the minimum, including ones skipped as not yet
                    // due. For example, a seed 600 seconds ahead and collectors due in 60 and 30
                    // seconds return the 30 second time.
                    if (c.NextTimeToExecute < nextRun)
                        nextRun = c.NextTimeToExecute;
                }
            }
            return nextRun;
        }

        /// <summary>
        /// Update the following metrics:
        ///  * ProcessorUsagePercent
        ///  * RetransmitPercent
        ///  * AverageDiskQueueLength
        ///  * PageLifeExpectancy
        ///  * Longest blocked wait time
        /// </summary>
        private void UpdateMetrics()
        {
            if (Metrics == null)
                Metrics = new SnapshotMetrics();

            // WMI processor and disk figures are set first, so the RDS blocks below override them
            // whenever their collectors hold valid data.
            if (this.WMIPerfOSProcessorCollector != null)
            {
                Metrics.ProcessorUsagePercent = this.WMIPerfOSProcessorCollector.GetAvgCpu(0);
                Metrics.ProcessorUsagePercentHigh = this.WMIPerfOSProcessorCollector.GetAvgCpuHigh();
            }

            Metrics.RetransmitPercent = NetworkAnalyzer.AnalyzeTCP(this);

            if (this.WMIPerfDiskLogicalDiskCollector != null)
            {
                Metrics.AverageDiskQueueLength = WMIPerfDiskLogicalDiskCollector.GetAverageDiskQueueLength();

                Metrics.AverageDiskQueueLengthHigh =
                    WMIPerfDiskLogicalDiskCollector.GetHighAverageDiskQueueLength(out Metrics.AverageDiskQueueLengthHighName);
            }

            // An Amazon RDS server has no WMI: its processor and disk queue come from CloudWatch.
            if (IsValid(this.RDSCPUUtilizationCollector))
            {
                // RDS reports a single CPU figure, so it fills both the average and the high
                // value.
                Metrics.ProcessorUsagePercent = Metrics.ProcessorUsagePercentHigh = RDSCPUUtilizationCollector.CPUUtilization;
            }

            if (IsValid(this.RDSDiskQueueDepthCollector))
            {
                Metrics.AverageDiskQueueLength = Metrics.AverageDiskQueueLengthHigh = RDSDiskQueueDepthCollector.DiskQueueDepth;
                // The instance name labels the queue figure only when the RDS instance collector
                // is valid; otherwise the label is null.
                Metrics.AverageDiskQueueLengthHighName = IsValid(this.RDSDBInstanceCollector) ? RDSDBInstanceCollector.RDSDBInstances.InstanceName : null;
            }

            if (this.SampledServerResourcesCollector != null)
            {
                Metrics.PageLifeExpectancy = SampledServerResourcesCollector.LastPageLifeExpectancy;
            }

            if (this.BlockingProcessCollector != null)
            {
                long maxWaitTimeMS = 0;
                // Max is taken only when there are blocking processes, because LINQ Max throws on
                // an empty sequence. With none, the longest wait stays 0.
                if (BlockingProcessCollector.BlockingProessCount > 0)
                {
                    maxWaitTimeMS = BlockingProcessCollector.BlockingProcesses.Max(bp => (bp.BlockedWait));
                }
                Metrics.BlockingProcessCount = BlockingProcessCollector.BlockingProessCount;
                // Integer division truncates milliseconds to whole seconds. For example, 4500 ms
                // becomes 4 seconds.
                Metrics.LongestBlockingTimeInSeconds = (ulong)(maxWaitTimeMS / 1000);
            }

            if (this.TransactionCollector != null)
            {
                double maxDurationSec = 0;
                if (TransactionCollector.OpenTransactionCount > 0)
                {
                    // The same empty guard as above applies, since Max on no open transactions
                    // would throw.
                    maxDurationSec = TransactionCollector.OpenTransactions.Max(ot => (ot.Duration.TotalSeconds));
                }
                // The cast drops the fraction. For example, 12.8 seconds is stored as 12.
                Metrics.LongestRunningTransactionInSeconds = (UInt64) maxDurationSec;
            }
        }

        /// <summary>
        /// Copies hardware and server figures from collectors with valid data into Current.
        /// Collectors that are null or invalid leave the matching fields as Current already has
        /// them.
        /// </summary>
        private void UpdateCurrentValues()
        {
            using (_logX.InfoCall("SnapshotCollector.UpdateCurrentValues()"))
            {
                if (Current == null)
                    Current = new SnapshotValues(this.Previous);
                
                Current.SQLVersionString = this.SQLVersionString;
                
                if (IsValid(this.WMINetworkInterfaceCollector))
                {
                    Current.ActiveNetworkCards = WMINetworkInterfaceCollector.ActiveNetworkCards;
                    Current.TotalNetworkBandwidth = WMINetworkInterfaceCollector.TotalNetworkBandwidth;
                    _logX.InfoFormat("ActiveNetworkCards:{0}  TotalNetworkBandwidth:{1}",
                        Current.ActiveNetworkCards, Current.TotalNetworkBandwidth);
                }

                if (IsValid(this.WMIPerfOSProcessorCollector))
                {
                    // Stays 0 when ServerPropertiesCollector has no valid data. Whatever the
                    // value, it is passed to GetProcessorCount as is.
                    UInt64 affinityMask = 0;
                    if (IsValid(this.ServerPropertiesCollector))
                        affinityMask = this.ServerPropertiesCollector.AffinityMask;

                    Current.AllowedProcessorCount = WMIPerfOSProcessorCollector.GetProcessorCount(affinityMask);

                    _logX.InfoFormat("AllowedProcessorCount:{0}  Affinity:{1}", Current.AllowedProcessorCount, affinityMask);
                }

                if (IsValid(this.WMIProcessorCollector))
                {
                    Current.TotalMaxClockSpeed = WMIProcessorCollector.TotalMaxClockSpeed;
                    Current.TotalNumberOfLogicalProcessors = WMIProcessorCollector.TotalNumberOfLogicalProcessors;

                    _logX.InfoFormat("TotalMaxClockSpeed:{0}  TotalNumberOfLogicalProcessors:{1}",
                        Current.TotalMaxClockSpeed, Current.TotalNumberOfLogicalProcessors);
                }

                // Sets physical memory before the WMI block below, which may only raise it.
                if (IsValid(this.ServerPropertiesCollector))
                {
                    Current.TotalPhysicalMemory = ServerPropertiesCollector.PhysicalMemory;
                    Current.MaxServerMemory = ServerPropertiesCollector.MaxServerMemory;

                    _logX.InfoFormat("TotalPhysicalMemory:{0}  MaxServerMemory:{1}",
                        Current.TotalPhysicalMemory, Current.MaxServerMemory);

                    Current.WindowsVersion = ServerPropertiesCollector.WindowsVersion;
                    Current.ProductVersion = ServerPropertiesCollector.ProductVersion;

                    _logX.InfoFormat("WindowsVersion:{0}  ProductVersion:{1}",
                        Current.WindowsVersion, Current.ProductVersion);
                }

                if (IsValid(this.WMIPhysicalMemoryCollector))
                {
                    // Physical memory ends as the larger of the two sources. For example, 16 GB
                    // from server properties and 17 GB from WMI leave 17 GB.
                    if (WMIPhysicalMemoryCollector.TotalCapacity > Current.TotalPhysicalMemory)
                    {
                        Current.TotalPhysicalMemory = WMIPhysicalMemoryCollector.TotalCapacity;
                    }

                    _logX.InfoFormat("WMIPhysicalMemoryCollector - TotalPhysicalMemory:{0}  Current:{1}",
                        WMIPhysicalMemoryCollector.TotalCapacity, Current.TotalPhysicalMemory);
                }
                
                if (IsValid(this.RDSDBInstanceCollector))
                {
                    // The collector can be valid with no instance data, so the class is copied
                    // only when that data is present.
                    if (this.RDSDBInstanceCollector.RDSDBInstances != null)
                    {
                        Current.RDSDBInstanceClass = this.RDSDBInstanceCollector.RDSDBInstances.DBInstanceClass;
                        _logX.InfoFormat("RDSDBInstanceCollector - DBInstanceClass:{0}  Current:{1}",
                            this.RDSDBInstanceCollector.RDSDBInstances.DBInstanceClass, Current.RDSDBInstanceClass);
                    }
                }

            }
        }

        /// <summary>
        /// A collector counts as usable only when it exists and reports IsDataValid. Otherwise the
        /// reason is logged at debug level with its execution count and exception flag.
        /// </summary>
        private bool IsValid(ICollector i)
        {
            using (_logX.DebugCall("SnapshotCollector.IsValid()"))
            {
                if (i == null)
                {
                    _logX.Debug("null ICollector");
                    return false;
                }

                if (i.IsDataValid)
                    return true;
                
                _logX.DebugFormat("{0} is not valid.  ExecutionCount:{1}  HasException:{2}",
                    i.ClassName, i.ExecutionCount, i.HasException);
                
                return false;
            }
        }

        /// <summary>
        /// Only wakes the interval loop at its next wait; a pass already running finishes, and
        /// real-time mode never waits on the event.
        /// </summary>
        public void Stop()
        {
            _stopEvent.Set();
        }

        /// <summary>
        /// Set in SetOptions. Its IsAzureServer, IsAmazonServer and IsLinux flags filter every
        /// collector list.
        /// </summary>
        private CommonSettings _server;

        #region Initialize Collector lists

        /// <summary>
        /// Iterator, so each property assignment happens only as StartupCollection enumerates it.
        /// ServerProperties and any request type without a case, such as LongRunningJobs, yield no
        /// startup collectors.
        /// </summary>
        private IEnumerable<ICollector> GetStartupCollectors(ServerVersion ver)
        {
            // Run all the startup collectors.
            switch(this.Options.RealTime)
            {
                case RealTimeRequest.Full:
                    // WMI collectors are built when _server is null or the server is neither
                    // Azure, Amazon nor Linux.
                    if (_server == null || (!_server.IsAzureServer && !_server.IsAmazonServer && !_server.IsLinux))
                    {
                        yield return this.WMIPerfOSProcessorCollector = new WMIPerfOSProcessorCollector(ver, 30, 0);
                        yield return this.WMINetworkInterfaceCollector = new WMINetworkInterfaceCollector(ver, 30, 0);
                        yield return this.WMITCPCollector = new WMITCPCollector(ver, 30, 0);
                        yield return this.WMITCPv4Collector = new WMITCPv4Collector(ver, 30, 0);
                        yield return this.WMITCPv6Collector = new WMITCPv6Collector(ver, 30, 0);
                        yield return this.WMINetworkRedirectorCollector = new WMINetworkRedirectorCollector(ver, 30, 0);
                        yield return this.WMIPageFileCollector = new WMIPageFileCollector(ver, 30, 0);
                        yield return this.WMIPerfDiskLogicalDiskCollector = new WMIPerfDiskLogicalDiskCollector(ver, 30, 0);
                        yield return this.WMIPerfDiskPhysicalDiskCollector = new WMIPerfDiskPhysicalDiskCollector(ver, 30, 0);
                        yield return this.WMIVolumeCollector = new WMIVolumeCollector(ver, 30, 0);
                        yield return this.WMIPerfOSMemoryCollector = new WMIPerfOSMemoryCollector(ver, 30, 0);
                    }

                    if (_server != null && this._server.IsAmazonServer)
                    {
                        yield return this.RDSDBInstanceCollector = new RDSDBInstanceCollector(ver, 30, 0);
                        yield return this.RDSCPUUtilizationCollector = new RDSCPUUtilizationCollector(ver, 30, 0);
                        yield return this.RDSInstanceDiskLatencyCollector = new RDSInstanceDiskLatencyCollector(ver, 30, 0);
                        yield return this.RDSInstanceStorageFreeCollector = new RDSInstanceStorageFreeCollector(ver, 30, 0);
                        yield return this.RDSDiskQueueDepthCollector = new RDSDiskQueueDepthCollector(ver, 30, 0);
                    }

                    // These SQL-side collectors require a non-null _server, so a null _server
                    // skips them even though it allows the WMI block.
                    if (_server != null && !this._server.IsAzureServer)
                    {
                        yield return this.DatabaseInfoSnapshotCollector = new DatabaseInfoSnapshotCollector(ver, 30, 0);
                        yield return this.BlockingProcessCollector = new BlockingProcessCollector(ver, 10, 0);
                        yield return this.WaitingBatchesCollector = new WaitingBatchesCollector(ver, 2, 0);
                        yield return this.ServerConfigurationCollector = new ServerConfigurationCollector(ver, 10, 0);
                    }

                    // These three are built in Full mode for every server kind.
                    yield return this.SampledServerResourcesCollector = new SampledServerResourcesCollector(ver, 30, 0);
                    yield return this.ServerPropertiesCollector = new ServerPropertiesCollector(ver, 30, 1);

                    yield return this.WaitStatsCollector = new WaitStatsCollector(ver, 10, 0);
                    break;

                // The real-time variant that builds server properties and wait statistics, plus
                // waiting batches off Azure and the processor counter on Windows.
                case RealTimeRequest.ServerPropertiesWaitStats:
                    yield return this.ServerPropertiesCollector = new ServerPropertiesCollector(ver, 30, 1);
                    yield return this.WaitStatsCollector = new WaitStatsCollector(ver, 10, 0);

                    if (this._server != null && !this._server.IsAzureServer)
                    {
                        yield return this.WaitingBatchesCollector = new WaitingBatchesCollector(ver, 2, 0);
                    }

                    if (!this._server.IsAmazonServer && !this._server.IsAzureServer && !this._server.IsLinux)
                    {
                        yield return this.WMIPerfOSProcessorCollector = new WMIPerfOSProcessorCollector(ver, 30, 0);
                    }
                    break;

                // Working-analysis collectors are built with different numeric arguments from the
                // Full case for the same types.
                case RealTimeRequest.WorkingAnalyze:
                    if (!this._server.IsAmazonServer && !this._server.IsAzureServer && !this._server.IsLinux)
                    {
                        yield return this.WMIPerfOSProcessorCollector = new WMIPerfOSProcessorCollector(ver, 0, 0);
                        yield return this.WMITCPCollector = new WMITCPCollector(ver, 0, 0);
                        yield return this.WMITCPv4Collector = new WMITCPv4Collector(ver, 0, 0);
                        yield return this.WMITCPv6Collector = new WMITCPv6Collector(ver, 0, 0);
                        yield return this.WMIPerfDiskLogicalDiskCollector = new WMIPerfDiskLogicalDiskCollector(ver, 0, 0);
                    }

                    yield return this.SampledServerResourcesCollector = new SampledServerResourcesCollector(ver, 0, 0);

                    if (this._server != null && !this._server.IsAzureServer)
                    {
                        yield return this.BlockingProcessCollector = new BlockingProcessCollector(ver, 10, 0);
                    }
                    break;

                case RealTimeRequest.ServerProperties:
                    break;
            }
        }

        /// <summary>
        /// Builds two interval-only WMI collectors and one buffer pool collector. Otherwise it
        /// re-yields startup instances, guarded by null checks because the startup iterator may
        /// have skipped them.
        /// </summary>
        private IEnumerable<ICollector> GetIntervalCollectors(ServerVersion ver)
        {
            switch(this.Options.RealTime)
            {
                case RealTimeRequest.Full:
                    if (_server == null || (!_server.IsAzureServer && !_server.IsAmazonServer && !_server.IsLinux))
                    {
                        yield return this.WMIPerfOSSystemCollector = new WMIPerfOSSystemCollector(ver, 10, 0);
                        yield return this.WMIProcessorCollector = new WMIProcessorCollector(ver, 10, 0);
                    }

                    // The same instance in both lists runs in both phases whenever its own
                    // schedule says it is due.
                    if (this._server != null && !this._server.IsAzureServer)
                    {
                        yield return this.BufferPoolExtIOCollector = new BufferPoolExtIOCollector(ver, 5, 0);
                        if (this.WaitingBatchesCollector != null)
                            yield return this.WaitingBatchesCollector;

                        if (this.BlockingProcessCollector!= null)
                            yield return this.BlockingProcessCollector;
                    }

                    if (this.SampledServerResourcesCollector != null)
                        yield return this.SampledServerResourcesCollector;
                    break;

                // Only waiting batches are sampled repeatedly in this mode, and only off Azure.
                case RealTimeRequest.ServerPropertiesWaitStats:
                    if (this._server != null && !this._server.IsAzureServer)
                    {
                        if (this.WaitingBatchesCollector != null)
                            yield return this.WaitingBatchesCollector;
                    }
        
                    break;

                case RealTimeRequest.WorkingAnalyze:
                    if (!this._server.IsAzureServer)
                    {
                        if (this.BlockingProcessCollector != null)
                        {
                            yield return this.BlockingProcessCollector;
                        }
                    }

                    if (this.SampledServerResourcesCollector != null)
                        yield return this.SampledServerResourcesCollector;
                    break;

                case RealTimeRequest.ServerProperties:
                    break;
            }
        }

        /// <summary>
        /// Mostly re-yields startup instances so their final values are read at shutdown, and
        /// creates the collectors that only need one final reading. Every reused instance is
        /// null-checked, so the lists never hold null entries.
        /// </summary>
        private IEnumerable<ICollector> GetShutdownCollectors(ServerVersion ver)
        {
            switch(this.Options.RealTime)
            {
                case RealTimeRequest.Full:
                    if (_server == null || (!_server.IsAmazonServer && !_server.IsAzureServer && !_server.IsLinux))
                    {
                        // Created here rather than at startup, so it runs only in the shutdown
                        // phase.
                        yield return this.WMIComputerSystemCollector = new WMIComputerSystemCollector(ver, 30, 0);

                        if (WMIPerfOSProcessorCollector != null)
                        {
                            yield return this.WMIPerfOSProcessorCollector;
                        }

                        if (WMINetworkInterfaceCollector != null)
                        {
                            yield return this.WMINetworkInterfaceCollector;
                        }

                        if (WMITCPCollector != null)
                        {
                            yield return this.WMITCPCollector;
                        }

                        if (WMITCPv4Collector != null)
                        {
                            yield return this.WMITCPv4Collector;
                        }

                        if (WMITCPv6Collector != null)
                        {
                            yield return this.WMITCPv6Collector;
                        }

                        if (WMINetworkRedirectorCollector != null)
                        {
                            yield return WMINetworkRedirectorCollector;
                        }

                        if (WMIPageFileCollector != null)
                        {
                            yield return this.WMIPageFileCollector;
                        }

                        if (WMIPerfDiskLogicalDiskCollector != null)
                        {
                            yield return this.WMIPerfDiskLogicalDiskCollector;
                        }

                        if (WMIPerfDiskPhysicalDiskCollector != null)
                        {
                            yield return this.WMIPerfDiskPhysicalDiskCollector;
                        }

                        // Process and the four WMI collectors below are created only at shutdown.
                        yield return this.WMIProcessCollector = new WMIProcessCollector(ver, 30, 0);

                        if (WMIPerfOSMemoryCollector != null)
                        {
                            yield return this.WMIPerfOSMemoryCollector;
                        }

                        yield return this.WMIEncryptableVolumeCollector = new WMIEncryptableVolumeCollector(ver, 30, 0);
                        yield return this.WMIServiceCollector = new WMIServiceCollector(ver, 30, 0);
                        yield return this.WMIBiosCollector = new WMIBiosCollector(ver, 30, 0);
                        yield return this.WMIPhysicalMemoryCollector = new WMIPhysicalMemoryCollector(ver, 30, 0);
                    }

                    // Built in Full mode for every server kind, including Azure, Amazon and Linux.
                    yield return this.NUMANodeCountersCollector = new NUMANodeCountersCollector(ver, 30, 0);

                    if (SampledServerResourcesCollector != null)
                        yield return this.SampledServerResourcesCollector;

                    // Remote Azure SQL DB doesn't support these collectors.
                    if (this._server != null && !this._server.IsAzureServer && !this._server.IsAmazonServer)
                    {
                        // Skipped for Azure and Amazon servers and when _server is null, so
                        // TransactionCollector stays null there and UpdateMetrics leaves its
                        // transaction metric unset.
                        yield return this.WorstIndexFillFactorCollector = new WorstIndexFillFactorCollector(ver, 30, 0);
                        yield return this.TransactionCollector = new TransactionCollector(ver, 30, 0);
                        yield return this.DeadlockCollector = new DeadlockCollector(ver, 30, 0);

                        if (this.WaitingBatchesCollector != null)
                            yield return this.WaitingBatchesCollector;

                        yield return this.LongRunningJobsCollector = new LongRunningJobsCollector(ver, 30, 0);
                    }

                    if (this.WaitStatsCollector != null)
                        yield return this.WaitStatsCollector;
                    break;

                case RealTimeRequest.ServerPropertiesWaitStats:
                    if (this.WaitStatsCollector != null)
                        yield return this.WaitStatsCollector;


                    if (this.WaitingBatchesCollector != null)
                        yield return this.WaitingBatchesCollector;
                    break;

                // Working-analysis shutdown only rereads the startup instances that exist; it
                // creates nothing new.
                case RealTimeRequest.WorkingAnalyze:
                    if (WMIPerfOSProcessorCollector != null)
                    {
                        yield return this.WMIPerfOSProcessorCollector;
                    }

                    if (WMITCPCollector != null)
                    {
                        yield return this.WMITCPCollector;
                    }

                    if (WMITCPv4Collector != null)
                    {
                        yield return this.WMITCPv4Collector;
                    }

                    if (WMITCPv6Collector != null)
                    {
                        yield return this.WMITCPv6Collector;
                    }

                    if (SampledServerResourcesCollector != null)
                    {
                        yield return this.SampledServerResourcesCollector;
                    }

                    if (WMIPerfDiskLogicalDiskCollector != null)
                    {
                        yield return this.WMIPerfDiskLogicalDiskCollector;
                    }
                    break;
                // This mode's collector exists only in the shutdown list, since the startup and
                // interval iterators have no case for it.
                case RealTimeRequest.LongRunningJobs:
                    if (this._server != null && !this._server.IsAzureServer)
                    {
                        yield return this.LongRunningJobsCollector = new LongRunningJobsCollector(ver, 30, 0);
                    }
                    break;
            }
        }
        #endregion Initialize Collector lists

        /// <summary>
        /// The flag makes repeat calls do nothing. Errors from closing the wait handle are
        /// swallowed so disposal itself does not throw.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
                return;

            try
            {
                _stopEvent.Close();
            }
            catch
            {}

            _isDisposed = true;
        }

        /// <summary>
        /// Combines the recorded phase failures with the exceptions of every collector that reports
        /// one. The result is the _exceptions field itself, which grows with each call.
        /// </summary>
        public IEnumerable<Exception> GetExceptions()
        {
            var hasExceptions = new List<ICollector>();

            GetExceptions(this._startupCollectors, hasExceptions);
            GetExceptions(this._intervalCollectors, hasExceptions);
            // A collector shared by several phase lists is collected once thanks to the Contains
            // check in the helper.
            GetExceptions(this._shutdownCollectors, hasExceptions);

            if (hasExceptions.Count > 0)
            {
                foreach (var c in hasExceptions)
                    _exceptions.AddRange(c.GetExceptions());
            }

            return _exceptions;
        }

        /// <summary>
        /// Adds each collector in the list that reports an exception to hasExceptions, skipping
        /// instances already added from another phase list. A null list adds nothing.
        /// </summary>
        private void GetExceptions(List<ICollector> list, 
            List<ICollector> hasExceptions)
        {
            if (list == null)
                return;

            foreach (var c in list)
            {
                if (c.HasException && !hasExceptions.Contains(c))
                    hasExceptions.Add(c);
            }
        }

        protected void AddException(string msg)
        {
            AddException(msg, null);
        }

        /// <summary>
        /// Throwing and catching gives the stored exception a populated stack trace. The original
        /// exception, if any, becomes its InnerException.
        /// </summary>
        protected void AddException(string msg, Exception e)
        {
            try
            {
                throw new Exception(msg, e);
            }
            catch (Exception ex1)
            {
                AddException(ex1);
            }
        }

        protected void AddException(Exception ex)
        {
            this._exceptions.Add(ex);
        }

        #region ICancelable Members

        /// <summary>
        /// Setting the flag before Stop means the woken interval loop sees the cancel on its next
        /// check instead of starting another pass.
        /// </summary>
        public void Cancel()
        {
            using (_logX.DebugCall("SnapshotCollector.Cancel()"))
            {
                this._cancel = true;
                Stop();
            }
        }

        public bool IsCancelled
        {
            get { return this._cancel; }
        }

        #endregion
    }
}
