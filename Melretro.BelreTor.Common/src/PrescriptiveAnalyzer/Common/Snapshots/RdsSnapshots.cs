using System.Collections.Generic;

namespace Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots
{
    /// <summary>
    /// An Amazon RDS DB instance as the RDS API describes it, with the IP ranges (CIDR) its
    /// security group lets in.
    /// </summary>
    public class RDSDBInstance
    {
        public string InstanceName { get; set; }
        public string DBInstanceClass { get; set; }
        public int BackupRetentionPeriod { get; set; }
        public string MonitoringRoleARN { get; set; }
        public bool MultiAZ { get; set; }
        public bool PubliclyAccessible { get; set; }
        public List<string> IpRanges { get; set; }
    }

    /// <summary>
    /// Amazon RDS: the DB instance.
    /// </summary>
    public class RDSDBInstanceSnapshot : Snapshot
    {
        public RDSDBInstanceSnapshot(string serverName) : base(serverName) { }

        public RDSDBInstance RDSDBInstance { get; set; }
    }

    /// <summary>
    /// Amazon RDS: the instance's mean CPU utilization (percent) over the last hour.
    /// </summary>
    public class RDSCPUUtilizationSnapshot : Snapshot
    {
        public RDSCPUUtilizationSnapshot(string serverName) : base(serverName) { }

        public double CPUUtilization { get; set; }
    }

    /// <summary>
    /// Amazon RDS: the instance's mean disk queue depth over the last hour.
    /// </summary>
    public class RDSDiskQueueDepthSnapshot : Snapshot
    {
        public RDSDiskQueueDepthSnapshot(string serverName) : base(serverName) { }

        public double DiskQueueDepth { get; set; }

        /// <summary>
        /// The server was an Amazon RDS server when the depth was read.
        /// </summary>
        public bool IsAmazon { get; set; }
    }

    /// <summary>
    /// Amazon RDS: the instance's mean read and write latency (milliseconds) over the last hour.
    /// </summary>
    public class RDSInstanceDiskLatencySnapshot : Snapshot
    {
        public RDSInstanceDiskLatencySnapshot(string serverName) : base(serverName) { }

        public double ReadLatency { get; set; }

        public double WriteLatency { get; set; }
    }

    /// <summary>
    /// Amazon RDS: the instance's free storage, as a share of its allocated storage.
    /// </summary>
    public class RDSInstanceStorageFreeSnapshot : Snapshot
    {
        public RDSInstanceStorageFreeSnapshot(string serverName) : base(serverName) { }

        public double StorageFree { get; set; }
    }
}
