using System.Collections.Generic;
using System.Data;
using Melretro.BelreTor.Common.Configuration;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Metrics;

namespace Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots
{
    /// <summary>
    /// The server's properties and settings.
    /// </summary>
    public class ConfigurationSnapshot : Snapshot
    {
        public ConfigurationSnapshot(SqlConnectionInfo info) : base(info) { }

        public DataTable ServerProperties { get; set; }
    }

    /// <summary>
    /// One sample of the server's performance counters.
    /// </summary>
    public class SampleServerResourcesSnapshot : Snapshot
    {
        public SampleServerResourcesSnapshot(SqlConnectionInfo info) : base(info) { }

        public DataTable SampleServerResources { get; set; }
    }

    /// <summary>
    /// The server's wait statistics at one time.
    /// </summary>
    public class WaitStatisticsSnapshot : Snapshot
    {
        public WaitStatisticsSnapshot(SqlConnectionInfo info) : base(info) { }

        public List<WaitInfo> WaitInfo { get; set; }
    }

    /// <summary>
    /// The sessions blocking others.
    /// </summary>
    public class BlockingProcessSnapshot : Snapshot
    {
        public BlockingProcessSnapshot(string serverName) : base(serverName) { }

        public DataTable BlockingProcess { get; set; }
    }

    /// <summary>
    /// The open transactions.
    /// </summary>
    public class TransactionSnapshot : Snapshot
    {
        public TransactionSnapshot(string serverName) : base(serverName) { }

        public DataTable Transaction { get; set; }
    }

    /// <summary>
    /// The files of every database.
    /// </summary>
    public class GetMasterFilesSnapshot : Snapshot
    {
        public GetMasterFilesSnapshot(SqlConnectionInfo info) : base(info) { }

        public DataTable DatabaseFileInfo { get; set; }
    }

    /// <summary>
    /// The deadlocks the server's trace recorded.
    /// </summary>
    public class DeadlockSnapshot : Snapshot
    {
        public DeadlockSnapshot(string serverName) : base(serverName) { }

        public string TraceFile { get; set; }

        public DataTable Deadlock { get; set; }
    }

    /// <summary>
    /// The agent jobs running longer than usual.
    /// </summary>
    public class LongRunningJobSnapshot : Snapshot
    {
        public LongRunningJobSnapshot(string serverName) : base(serverName) { }

        public DataTable LongRunningJob { get; set; }
    }

    /// <summary>
    /// The buffer counters of each NUMA node.
    /// </summary>
    public class NUMANodeCountersSnapshot : Snapshot
    {
        public NUMANodeCountersSnapshot(SqlConnectionInfo info) : base(info) { }

        public DataTable NUMANodeCounters { get; set; }
    }

    /// <summary>
    /// The indexes with the lowest fill factors.
    /// </summary>
    public class WorstFillFactorIndexesSnapshot : Snapshot
    {
        public WorstFillFactorIndexesSnapshot(SqlConnectionInfo info) : base(info) { }

        public DataTable WorstFillFactorIndexes { get; set; }
    }

    /// <summary>
    /// The batches that were waiting, with what they waited on.
    /// </summary>
    public class WaitingBatchesSnapshot : Snapshot
    {
        public WaitingBatchesSnapshot(SqlConnectionInfo info) : base(info) { }

        public DataTable WaitingBatches { get; } = Table("program_name", "wait_type", "text", "resource_description");
    }

    /// <summary>
    /// The I/O of the buffer pool extension, one counter value per sample.
    /// </summary>
    public class BufferPoolExtIOSnapshot : Snapshot
    {
        public BufferPoolExtIOSnapshot(SqlConnectionInfo info) : base(info) { }

        /// <summary>
        /// Seconds between samples.
        /// </summary>
        public int Interval { get; set; }

        /// <summary>
        /// The extension's state; above 0 when it is in use.
        /// </summary>
        public int State { get; set; }

        public List<int> CurrentValue { get; } = new List<int>();
    }

    /// <summary>
    /// The server's configuration, security settings, trace flags and databases' settings.
    /// </summary>
    public class ServerConfigurationSnapshot : Snapshot
    {
        public ServerConfigurationSnapshot(SqlConnectionInfo info) : base(info) { }

        public DataTable ServerConfiguration { get; } = new DataTable();
        public DataTable VulnerableLogins { get; } = new DataTable();
        public DataTable SecuritySettings { get; } = new DataTable();
        public DataTable DeprecatedAgentTokenJobs { get; } = new DataTable();
        public bool TraceFlag4199 { get; set; }
        public bool TraceFlag2312 { get; set; }
        public bool TraceFlag9481 { get; set; }
        public Dictionary<string, int> Compatibility { get; } = new Dictionary<string, int>();
        public long MaxServerMemorySizeMB { get; set; }
        public string BufferPoolExtFilePath { get; set; }
        public long BufferPoolExtSizeKB { get; set; }
        public string Edition { get; set; }
        public bool IsResourceGovernerEnable { get; set; }
        public List<string> ResourcePoolNameList { get; } = new List<string>();
        public Dictionary<string, bool> AvailabilityGroups { get; } = new Dictionary<string, bool>();
    }

    /// <summary>
    /// The Query Store settings of an Azure database against their defaults.
    /// </summary>
    public class AzureQueryStoreDefaultsChangedSnapshot : Snapshot
    {
        public AzureQueryStoreDefaultsChangedSnapshot(SqlConnectionInfo info) : base(info) { }

        public DataTable AzureQueryStoreConfig { get; } = Table("ConfigProperty", "ConfigValue", "DefaultConfigValue", "DatabaseName");
    }
}
