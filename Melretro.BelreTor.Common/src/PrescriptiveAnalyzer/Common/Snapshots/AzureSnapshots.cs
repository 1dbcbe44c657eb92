using System.Collections.Generic;
using System.Data;
using Melretro.BelreTor.Common.Configuration;

namespace Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots
{
    /// <summary>
    /// Azure SQL Database service tiers (the names DATABASEPROPERTYEX gives as the Edition).
    /// </summary>
    public enum EditionType
    {
        Basic,
        Standard,
        Premium,
        GeneralPurpose,
        BusinessCritical,
        Hyperscale
    }

    /// <summary>
    /// Firewall rules of an Azure server or database: name, first and last address, and the
    /// database the rule was read in.
    /// </summary>
    public abstract class AzureFirewallSnapshot : DBObjectSnapshot
    {
        protected AzureFirewallSnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        public DataTable AzureAccessServerIPs { get; } = Table("Name", "StartIP", "EndIP", "DatabaseName");
    }

    /// <summary>
    /// Firewall rules that let every address in.
    /// </summary>
    public class AzureAccessAllIPsSnapshot : AzureFirewallSnapshot
    {
        public AzureAccessAllIPsSnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }
    }

    /// <summary>
    /// Firewall rules that let public addresses in.
    /// </summary>
    public class AzurePublicNetworkAccessSnapshot : AzureFirewallSnapshot
    {
        public AzurePublicNetworkAccessSnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }
    }

    /// <summary>
    /// Compute (DTU) use of the database, in percent, one value per sample.
    /// </summary>
    public class AzureDatabaseDTUCapacitySnapshot : DBObjectSnapshot
    {
        public AzureDatabaseDTUCapacitySnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        public List<double> DTUUsage { get; } = new List<double>();
    }

    /// <summary>
    /// Storage use of the database, in percent of its maximum size.
    /// </summary>
    public class AzureDatabaseStorageCapacitySnapshot : DBObjectSnapshot
    {
        public AzureDatabaseStorageCapacitySnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        public List<double> StorageCapacity { get; } = new List<double>();
    }

    /// <summary>
    /// Sessions in use, in percent of the tier's limit, one value per sample.
    /// </summary>
    public class AzureDatabaseUserSessionsSnapshot : DBObjectSnapshot
    {
        public AzureDatabaseUserSessionsSnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        public List<double> SessionPercent { get; } = new List<double>();
    }

    /// <summary>
    /// Workers in use, in percent of the tier's limit, one value per sample.
    /// </summary>
    public class AzureDatabaseWorkerThreadsSnapshot : DBObjectSnapshot
    {
        public AzureDatabaseWorkerThreadsSnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        public List<double> WorkerPercent { get; } = new List<double>();
    }

    /// <summary>
    /// Partner servers of geo-replication links where this database is the secondary.
    /// </summary>
    public class AzureGeoReplicatedSecondarySnapshot : DBObjectSnapshot
    {
        public AzureGeoReplicatedSecondarySnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        public List<string> PartnerServer { get; } = new List<string>();
    }

    /// <summary>
    /// Partner servers of geo-replication links that are suspended.
    /// </summary>
    public class AzureGeoReplicatedSecondarysuspendedSnapshot : DBObjectSnapshot
    {
        public AzureGeoReplicatedSecondarysuspendedSnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        public List<string> PartnerServer { get; } = new List<string>();
    }

    public class AzureGeoReplicationSnapshot : DBObjectSnapshot
    {
        public AzureGeoReplicationSnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        /// <summary>
        /// How many geo-replication links the database has.
        /// </summary>
        public int GeoreplicationRowCount { get; set; }

        public override int RowCount
        {
            get { return GeoreplicationRowCount; }
        }
    }

    public class AzureDatabaseServiceTierSnapshot : DBObjectSnapshot
    {
        public AzureDatabaseServiceTierSnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        /// <summary>
        /// The tier the service objective (e.g. S2, P1) belongs to.
        /// </summary>
        public EditionType ServiceObjective { get; set; }

        public EditionType Edition { get; set; }
    }
}
