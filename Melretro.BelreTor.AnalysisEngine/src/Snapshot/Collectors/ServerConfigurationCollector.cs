/*
 * Reads one multi-result batch of server settings in a fixed order. It covers configuration
 * options, logins with policy and expiration flags, security settings, agent job steps with
 * deprecated tokens, trace flag 4199, database compatibility levels, max server memory, the buffer
 * pool extension, edition, resource governor state, resource pool names, trace flags 2312 and
 * 9481, and availability group databases. Each call builds and fills a new
 * ServerConfigurationSnapshot and mirrors each value into a collector field read through the
 * public properties. An exception stops the reading and is recorded through AddException, and the
 * partly filled snapshot is still added to Snapshots.
 */
namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    using Wintellect.PowerCollections;

    using Melretro.BelreTor.AnalysisEngine.Batches;
    using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
    using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
    using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;

    internal class ServerConfigurationCollector : SqlCollector
    {
        /// <summary>
        /// Each Triple is (login name, policy enabled, expiration enabled), in the order the logins
        /// result set returns them.
        /// </summary>
        private List<Triple<string, bool, bool>> vulnerableLogins = new List<Triple<string, bool, bool>>();
        /// <summary>
        /// Each Pair is (job name, step name).
        /// </summary>
        private List<Pair<string, string>> deprecatedAgentTokenJobs = new List<Pair<string, string>>();
        /// <summary>
        /// This and securitySettings point at the current snapshot's own tables and move to the new
        /// snapshot's tables on each call.
        /// </summary>
        private DataTable configurationSettings;
        private DataTable securitySettings;
        private ServerConfigurationSnapshot snapshot;
        /// <summary>
        /// Maps database name to compatibility level. Names must be unique, because Dictionary.Add
        /// throws on a repeat.
        /// </summary>
        private Dictionary<string, int> compatibility = new Dictionary<string, int>();
        /// <summary>
        /// Unlike the collections, the scalar fields from here on are never reset per call. If
        /// their result set yields no rows, they keep the previous call's value, or their
        /// initializer on the first call.
        /// </summary>
        private bool traceFlag4199;
        private long maxServerMemorySizeMB;
        private string bufferPoolExtFilePath = "";
        private long bufferPoolExtSizeKB;
        private string edition = "";
        private bool isResourceGovernerEnable = false;
        private List<string> resourcePoolNameList = new List<string>();
        private bool traceFlag2312 = false;
        private bool traceFlag9481 = false;
        /// <summary>
        /// Maps database name to its db_failover flag.
        /// </summary>
        private Dictionary<string, bool> availabilityGroups = new Dictionary<string, bool>();

        public ServerConfigurationCollector(ServerVersion ver, int interval, int max) :
            base(BatchFinder.GetBatch("ServerConfiguration", ver), interval, max)
        { }

        public override string GetNonObfuscatedClassName()
        { return "ServerConfigurationCollector"; }

        public bool TraceFlag2312
        {
            get { return this.traceFlag2312; }
        }
        public bool TraceFlag9481
        {
            get { return this.traceFlag9481; }
        }
        /// <summary>
        /// Returns the collector's own dictionary, which each call clears and refills in place.
        /// </summary>
        public Dictionary<string, bool> AvailabilityGroups
        {
            get { return this.availabilityGroups; }
        }

        public string Edition
        {
            get { return this.edition; }
        }

        public bool IsResourceGovernerEnable
        {
            get { return this.isResourceGovernerEnable; }
        }

        /// <summary>
        /// Returns the collector's own list, which each call clears and refills in place.
        /// </summary>
        public List<string> ResourcePoolNameList
        {
            get { return this.resourcePoolNameList; }
        }

        public string BufferPoolExtFilePath
        {
            get { return this.bufferPoolExtFilePath; }
        }

        public long MaxServerMemorySizeMB
        {
            get { return this.maxServerMemorySizeMB; }
        }

        public long BufferPoolExtSizeKB
        {
            get { return this.bufferPoolExtSizeKB; }
        }

        public bool TraceFlag4199
        {
            get { return this.traceFlag4199; }
        }

        /// <summary>
        /// Returns the collector's own dictionary, which each call clears and refills in place.
        /// </summary>
        public Dictionary<string, int> Compatibility
        {
            get { return this.compatibility; }
        }

        [SuppressMessage("Microsoft.Portability", "CA1903:UseOnlyApiFromTargetedFramework", MessageId = "System.Data.DataTable.#ctor", Justification = "Additions preserve framework compatibility")]
        public DataTable ConfigurationSettings
        {
            get { return this.configurationSettings; }
        }

        [SuppressMessage("Microsoft.Portability", "CA1903:UseOnlyApiFromTargetedFramework", MessageId = "System.Data.DataTable.#ctor", Justification = "Additions preserve framework compatibility")]
        public DataTable SecuritySettings
        {
            get { return this.securitySettings; }
        }

        public List<Triple<string, bool, bool>> VulnerableLogins
        {
            get { return vulnerableLogins; }
        }

        public List<Pair<string, string>> DeprecatedAgentTokenJobs
        {
            get { return deprecatedAgentTokenJobs; }
        }

        /// <summary>
        /// The elapsed time is not used and the base CommandComplete is not called; all reading
        /// happens in InterpretServerConfiguration.
        /// </summary>
        protected override void CommandComplete(SqlDataReader dr, long elapsed)
        {
            InterpretServerConfiguration(dr);
        }

        /// <summary>
        /// Result sets are read by position. Each region below moves forward exactly once with
        /// NextResult before reading, so adding, dropping or reordering a set in the batch shifts
        /// every later region onto the wrong data.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", MessageId = "dr", Justification = "FxCop is confused")]
        private void InterpretServerConfiguration(SqlDataReader datareader)
        {
            try
            {
                // A new snapshot on each call, and the collector's own lists and dictionaries
                // start again, so they hold only this call's rows.
                snapshot = new ServerConfigurationSnapshot(ConnectionInfo);
                vulnerableLogins.Clear();
                deprecatedAgentTokenJobs.Clear();
                compatibility.Clear();
                resourcePoolNameList.Clear();
                availabilityGroups.Clear();
                // Column order and types must match the object arrays added per row below. For
                // example, value is typed int, so ToInt32 supplies it.
                snapshot.ServerConfiguration.Columns.Add("name", typeof(string));
                snapshot.ServerConfiguration.Columns.Add("value", typeof(int));
                snapshot.ServerConfiguration.Columns.Add("value_in_use", typeof(int));
                snapshot.ServerConfiguration.Columns.Add("is_dynamic", typeof(int));

                // The first result set is read without NextResult, since the reader starts on it.
                while (datareader.Read())
                {
                    snapshot.ServerConfiguration.Rows.Add(new object[] 
                    { 
                        datareader.ToString("name"),
                        datareader.ToInt32("value"),
                        datareader.ToInt32("value_in_use"),
                        datareader.ToInt32("is_dynamic")
                    });
                }

                // Stores a reference to the snapshot's table, not a copy.
                configurationSettings = snapshot.ServerConfiguration;

                #region Read VulunerableLogins
                snapshot.VulnerableLogins.Columns.Add("username", typeof(string));
                snapshot.VulnerableLogins.Columns.Add("policy", typeof(bool));
                snapshot.VulnerableLogins.Columns.Add("expire", typeof(bool));

                // If there are no further result sets, this region is skipped and its table keeps
                // its columns but gets no rows.
                if (datareader.NextResult())
                {
                    while (datareader.Read())
                    {
                        string loginName = datareader.ToString("username");
                        bool isPolicyEnabled = datareader.ToBoolean("policy");
                        bool isExpirationEnabled = datareader.ToBoolean("expire");
                        snapshot.VulnerableLogins.Rows.Add(new object[]{
                             loginName, 
                             isPolicyEnabled, 
                             isExpirationEnabled});

                        // The same three values go into the snapshot row and into the collector's
                        // list, so the two stay in step.
                        vulnerableLogins.Add(new Triple<string, bool, bool>(loginName, isPolicyEnabled, isExpirationEnabled));
                    }
                }
                #endregion

                #region Read securitySettings
                snapshot.SecuritySettings.Columns.Add("name", typeof(string));
                snapshot.SecuritySettings.Columns.Add("value", typeof(int));

                // Assigned before rows are added. Both names refer to one table, so the rows read
                // next still show through SecuritySettings.
                securitySettings = snapshot.SecuritySettings;

                if (datareader.NextResult())
                {
                    while (datareader.Read())
                    {
                        snapshot.SecuritySettings.Rows.Add(new object[] 
                        { 
                            datareader.ToString("name"), 
                            datareader.ToInt32("value")
                        });
                    }
                }
                #endregion

                #region Read DeprecatedAgentTokenJobs
                snapshot.DeprecatedAgentTokenJobs.Columns.Add("name", typeof(string));
                snapshot.DeprecatedAgentTokenJobs.Columns.Add("step_name", typeof(string));

                if (datareader.NextResult())
                {
                    while (datareader.Read())
                    {
                        string jobName = datareader.ToString("name");
                        string stepName = datareader.ToString("step_name");
                        snapshot.DeprecatedAgentTokenJobs.Rows.Add(new object[] 
                        { 
                            jobName, 
                            stepName
                        });

                        // Unlike the security settings, these rows are also mirrored into a list
                        // of pairs.
                        deprecatedAgentTokenJobs.Add(new Pair<string, string>(jobName, stepName));
                    }
                }
                #endregion

                #region Read TraceFlag4199
                if (datareader.NextResult())
                {
                    while (datareader.Read())
                    {
                        // Each row overwrites the flag, so with several rows the last Global value
                        // wins.
                        snapshot.TraceFlag4199 = datareader.ToBoolean("Global");
                        this.traceFlag4199 = snapshot.TraceFlag4199;
                    }
                }
                #endregion

                #region Read Database compatibilitylevel
                if (datareader.NextResult())
                {
                    while (datareader.Read())
                    {
                        string dbName = datareader.ToString("name");
                        int compatibilityLevel = datareader.ToInt32("compatibility_level");
                        // A repeated database name makes the collector's Dictionary.Add throw.
                        // Control jumps to the catch, and every later region, from max server
                        // memory on, stays unread for this call.
                        snapshot.Compatibility.Add(dbName, compatibilityLevel);
                        this.compatibility.Add(dbName, compatibilityLevel);
                    }
                }
                #endregion
                #region Read max server memory
                // From here, several regions ignore NextResult's return value and go straight to
                // the Read loop.
                datareader.NextResult();
                while (datareader.Read())
                {
                    // As in the flag regions, the last row wins.
                    snapshot.MaxServerMemorySizeMB = datareader.ToLong("value_in_use");
                    this.maxServerMemorySizeMB = snapshot.MaxServerMemorySizeMB;
                }
                #endregion
                #region Read bufferpoolext
                datareader.NextResult();
                while (datareader.Read())
                {
                    // Path and size are taken from the same row, so they describe one extension
                    // entry.
                    snapshot.BufferPoolExtFilePath = datareader.ToString("path");
                    bufferPoolExtFilePath = snapshot.BufferPoolExtFilePath;
                    snapshot.BufferPoolExtSizeKB = datareader.ToLong("current_size_in_kb");
                    bufferPoolExtSizeKB = snapshot.BufferPoolExtSizeKB;
                }
                #endregion

                #region read edition
                datareader.NextResult();
                while (datareader.Read())
                {
                    snapshot.Edition = datareader.ToString("Edition");
                    this.edition = snapshot.Edition;
                }
                #endregion

                #region read resource governor
                datareader.NextResult();
                while (datareader.Read())
                {
                    snapshot.IsResourceGovernerEnable = datareader.ToBoolean("is_enabled");
                    this.isResourceGovernerEnable = snapshot.IsResourceGovernerEnable;
                }
                #endregion

                #region read resource pools
                datareader.NextResult();
                while (datareader.Read())
                {
                    string name = datareader.ToString("name");
                    // Null or empty pool names are skipped, so the list can be shorter than the
                    // rows read. For example, rows "PoolA", "" and "PoolB" give two names.
                    if (!string.IsNullOrEmpty(name))
                    {
                        snapshot.ResourcePoolNameList.Add(name);
                        this.resourcePoolNameList.Add(name);
                    }
                }
                #endregion

                #region read Trace Flag 2312
                if (datareader.NextResult())
                {
                    while (datareader.Read())
                    {
                        // The 2312 and 9481 regions read a Status column, where the 4199 region
                        // reads Global.
                        snapshot.TraceFlag2312 = datareader.ToBoolean("Status");
                        this.traceFlag2312 = snapshot.TraceFlag2312;
                    }
                }
                #endregion

                #region read Trace Flag 9481
                if (datareader.NextResult())
                {
                    while (datareader.Read())
                    {
                        snapshot.TraceFlag9481 = datareader.ToBoolean("Status");
                        this.traceFlag9481 = snapshot.TraceFlag9481;
                    }
                }
                #endregion

                #region read availability groups
                // Reads the last result set. As with compatibility levels, a repeated database
                // name throws on the collector's Add and ends the reading.
                datareader.NextResult();
                while (datareader.Read())
                {
                    string dbName = datareader.ToString("name");
                    bool db_failover = datareader.ToBoolean("db_failover");
                    snapshot.AvailabilityGroups.Add(dbName, db_failover);
                    availabilityGroups.Add(dbName, db_failover);
                }
                #endregion

            }
            catch (Exception ex)
            {
                // The error is recorded, not rethrown, and the snapshot below is still added with
                // whatever was read before the failure.
                this.AddException("Error interpreting ServerConfiguration Collector: {0}", ex);
            }
            // Runs after success and failure alike, so Snapshots gains one entry per call.
            this.Snapshots.Add(snapshot);
        }
    }
}
