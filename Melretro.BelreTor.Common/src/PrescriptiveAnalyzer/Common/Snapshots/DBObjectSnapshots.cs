/*
 * Snapshot types for the database-object rules, each built from a connection info that the
 * Snapshot base turns into server and database names. Most hold getter-only DataTables that begin
 * with no columns, which the code that fills them must define. A few get fixed columns up front:
 * text columns through the base's Table helper, or typed ones through TypedTable. EditionSnapshot
 * adds an edition string for the rules that need it. The base RowCount adds up the rows of every
 * DataTable and ICollection property, and EnterpriseDatabaseSnapshot replaces that sum with a
 * count it is given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Melretro.BelreTor.Common.Configuration;
using Melretro.BelreTor.Common.Recommendations;

namespace Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots
{
    /// <summary>
    /// What the database object rules read from one database. Tables whose columns the rule adds
    /// start empty; tables the rule fills by position come with their columns.
    /// </summary>
    public abstract class DBObjectSnapshot : Snapshot
    {
        /// <summary>
        /// The base accepts a null info and then leaves both ServerName and DatabaseName null.
        /// </summary>
        protected DBObjectSnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        /// <summary>
        /// An empty table with the given columns and types.
        /// </summary>
        protected static DataTable TypedTable(params (string Name, Type Type)[] columns)
        {
            // With no columns given, this returns a table with no columns at all.
            DataTable table = new DataTable();
            foreach (var column in columns)
            {
                // Columns are added in the order the tuples are listed, so any filler that writes
                // rows by position must supply values in that order. A repeated name makes
                // DataTable throw a DuplicateNameException.
                table.Columns.Add(column.Name, column.Type);
            }
            return table;
        }
    }

    /// <summary>
    /// A rule whose findings depend on the server's edition.
    /// </summary>
    public abstract class EditionSnapshot : DBObjectSnapshot
    {
        protected EditionSnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        /// <summary>
        /// Starts as an empty string rather than null, so reading it before it is set gives "" and
        /// no null.
        /// </summary>
        public string Edition { get; set; } = string.Empty;
    }

    /// <summary>
    /// The server's edition and the settings of every database, one row each, in the column order
    /// of the DBProperties batch (the compatibility level as a version, e.g. 13.0).
    /// </summary>
    public class DatabaseConfigurationSnapshot : DBObjectSnapshot
    {
        /// <summary>
        /// Each name becomes a bool column, in this order, after the eight text columns. That is 22
        /// flags at positions 8 to 29.
        /// </summary>
        private static readonly string[] Flags =
        {
            "auto_close", "is_auto_shrink_on", "is_auto_create_stats_on", "is_auto_update_stats_on", "is_auto_update_stats_async_on",
            "is_read_only", "is_read_committed_snapshot_on", "is_cursor_close_on_commit_on", "is_local_cursor_default",
            "is_date_correlation_on", "is_parameterization_forced", "is_ansi_null_default_on", "is_ansi_nulls_on",
            "is_ansi_padding_on", "is_ansi_warnings_on", "is_arithabort_on", "is_concat_null_yields_null_on",
            "is_quoted_identifier_on", "is_numeric_roundabort_on", "is_recursive_triggers_on", "is_trustworthy_on", "is_db_chaining_on"
        };

        public DatabaseConfigurationSnapshot(SqlConnectionInfo info)
            : base(info)
        {
            // The base Table helper creates untyped columns, which DataTable stores as string.
            // They hold positions 0 to 7.
            ConfigurationSettings = Table("name", "owner", "state_desc", "recovery_model_desc", "page_verify_option_desc",
                "user_access_desc", "snapshot_isolation_state_desc", "log_reuse_wait_desc");
            foreach (string flag in Flags)
            {
                ConfigurationSettings.Columns.Add(flag, typeof(bool));
            }
            // The eight text columns (0–7) and the 22 flags (8–29) come first, so
            // compatibility_level is column 30, target_recovery_time_in_seconds is 31 and
            // containment_desc is 32, for 33 columns in total.
            ConfigurationSettings.Columns.Add("compatibility_level", typeof(double));
            ConfigurationSettings.Columns.Add("target_recovery_time_in_seconds", typeof(int));
            ConfigurationSettings.Columns.Add("containment_desc", typeof(string));
        }

        /// <summary>
        /// Unlike EditionSnapshot.Edition, this has no default and stays null until it is set.
        /// </summary>
        public string ProductEdition { get; set; }

        /// <summary>
        /// Assigned only in the constructor. The table object stays fixed, but its rows can still
        /// be changed.
        /// </summary>
        public DataTable ConfigurationSettings { get; private set; }
    }

    public class DBSecuritySnapshot : DBObjectSnapshot
    {
        public DBSecuritySnapshot(SqlConnectionInfo info, string databaseName)
            : base(info)
        {
            // The base constructor has already set DatabaseName from info. This assignment runs
            // after it, so the databaseName argument replaces info.DatabaseName.
            DatabaseName = databaseName;
        }

        /// <summary>
        /// Begins with no columns, and the filler defines them.
        /// </summary>
        public DataTable DBSecurity { get; } = new DataTable();
    }

    /// <summary>
    /// The recovery model and the last backups of a database.
    /// </summary>
    public class BackupAndRecoverySnapshot : DBObjectSnapshot
    {
        public BackupAndRecoverySnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        public DataTable BackupAndRecovery { get; } = new DataTable();
    }

    public class EnterpriseDatabaseSnapshot : DBObjectSnapshot
    {
        public EnterpriseDatabaseSnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        /// <summary>
        /// How many features of the Enterprise edition the database uses.
        /// </summary>
        public int EnterpriseDatabaseRowCount { get; set; }

        /// <summary>
        /// This class has no DataTable or collection property, so the base's reflection sum would
        /// always give 0. The override reports the count that was set instead.
        /// </summary>
        public override int RowCount
        {
            get { return EnterpriseDatabaseRowCount; }
        }
    }

    public class DisabledIndexesSnapshot : DBObjectSnapshot
    {
        public DisabledIndexesSnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        public DataTable DisabledIndexes { get; } = new DataTable();
    }

    public class FragmentedIndexesSnapshot : DBObjectSnapshot
    {
        public FragmentedIndexesSnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        public DataTable FragmentedIndexes { get; } = new DataTable();
    }

    public class IndexContentionSnapshot : DBObjectSnapshot
    {
        public IndexContentionSnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        /// <summary>
        /// The base RowCount adds the rows of all three contention tables together.
        /// </summary>
        public DataTable PageLatchIndexContention { get; } = new DataTable();

        public DataTable PageLockIndexContention { get; } = new DataTable();

        public DataTable RowLockIndexContention { get; } = new DataTable();
    }

    /// <summary>
    /// Pairs of indexes of a table where one repeats the keys of the other (exactly, or as the
    /// leading keys of the other).
    /// </summary>
    public class OverlappingIndexesSnapshot : DBObjectSnapshot
    {
        public OverlappingIndexesSnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        /// <summary>
        /// Twenty columns: four that name the pair and its table, then eight Index* columns
        /// mirrored by eight DupIndex* columns in the same order. Key size is stored as int here.
        /// </summary>
        public DataTable DuplicateIndexInfo { get; } = TypedTable(
            ("DupIndex", typeof(string)), ("DatabaseName", typeof(string)), ("Schema", typeof(string)), ("TableName", typeof(string)),
            ("IndexName", typeof(string)), ("IndexId", typeof(int)), ("IndexUnique", typeof(bool)), ("IndexPrimaryKey", typeof(bool)),
            ("IndexUsage", typeof(long)), ("IndexUpdates", typeof(long)), ("IndexKeySize", typeof(int)), ("IndexForeignKeys", typeof(int)),
            ("DupIndexName", typeof(string)), ("DupIndexId", typeof(int)), ("DupIndexUnique", typeof(bool)), ("DupIndexPrimaryKey", typeof(bool)),
            ("DupIndexUsage", typeof(long)), ("DupIndexUpdates", typeof(long)), ("DupIndexKeySize", typeof(int)), ("DupIndexForeignKeys", typeof(int)));

        /// <summary>
        /// Twenty-four columns laid out differently from DuplicateIndexInfo: usage comes before the
        /// unique flag, key size is long, and include and key column lists are added. The Dup side
        /// is also ordered differently (DupIndexUsage at 15, DupIndexId at 17), so rows cannot be
        /// copied by position between the two tables, or from one side to the other.
        /// </summary>
        public DataTable PartialDuplicateIndexInfo { get; } = TypedTable(
            ("DupIndex", typeof(string)), ("DatabaseName", typeof(string)), ("Schema", typeof(string)), ("TableName", typeof(string)),
            ("IndexName", typeof(string)), ("IndexId", typeof(int)), ("IndexUsage", typeof(long)), ("IndexUpdates", typeof(long)),
            ("IndexKeySize", typeof(long)), ("IndexUnique", typeof(bool)), ("IndexPrimaryKey", typeof(bool)), ("IndexForeignKeys", typeof(int)),
            ("IndexIncludeCols", typeof(string)), ("IndexCols", typeof(string)), ("DupIndexName", typeof(string)), ("DupIndexUsage", typeof(long)),
            ("DupIndexUpdates", typeof(long)), ("DupIndexId", typeof(int)), ("DupIndexUnique", typeof(bool)), ("DupIndexPrimaryKey", typeof(bool)),
            ("DupIndexKeySize", typeof(long)), ("DupIndexForeignKeys", typeof(int)), ("DupIndexIncludeCols", typeof(string)), ("DupIndexCols", typeof(string)));
    }

    public class OutOfDateStatsSnapshot : DBObjectSnapshot
    {
        public OutOfDateStatsSnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        public DataTable OutOfDateStatsInfo { get; } = new DataTable();
    }

    public class SQLModuleOptionsSnapshot : DBObjectSnapshot
    {
        public SQLModuleOptionsSnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        public DataTable SQLModuleOptions { get; } = new DataTable();
    }

    /// <summary>
    /// Inherits the Edition string from EditionSnapshot, next to its one table.
    /// </summary>
    public class NonIncrementalColumnStatSnapshot : EditionSnapshot
    {
        public NonIncrementalColumnStatSnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        public DataTable NonIncrementalColumnStatInfo { get; } = new DataTable();
    }

    public class HashIndexSnapshot : EditionSnapshot
    {
        public HashIndexSnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        public DataTable HashIndexInfo { get; } = new DataTable();

        /// <summary>
        /// Both hash-index tables count toward the base RowCount.
        /// </summary>
        public DataTable ScannedHashIndexInfo { get; } = new DataTable();
    }

    public class QueryStoreSnapshot : DBObjectSnapshot
    {
        public QueryStoreSnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        /// <summary>
        /// A separate property from the inherited DatabaseName, and nothing here keeps the two
        /// equal.
        /// </summary>
        public string DbName { get; set; }

        /// <summary>
        /// PlanName is a List, so the base RowCount counts its items as well as this table's rows.
        /// </summary>
        public DataTable QueryStoreInfo { get; } = new DataTable();

        /// <summary>
        /// Queries whose forced plan failed.
        /// </summary>
        public List<string> PlanName { get; } = new List<string>();
    }

    public class RarelyUsedIndexOnInMemoryTableSnapshot : EditionSnapshot
    {
        public RarelyUsedIndexOnInMemoryTableSnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        public DataTable RarelyUsedIndexOnInMemoryTableInfo { get; } = new DataTable();
    }

    /// <summary>
    /// The query store state of a database and, when it is on, the queries of each finding.
    /// </summary>
    public class QueryAnalyzerSnapshot : DBObjectSnapshot
    {
        public QueryAnalyzerSnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        /// <summary>
        /// Also separate from the inherited DatabaseName, and spelled with a lowercase n, unlike
        /// QueryStoreSnapshot.DbName.
        /// </summary>
        public string Dbname { get; set; }

        public int ActualState { get; set; }

        /// <summary>
        /// This class has no DataTable property. The base RowCount counts these five values only if
        /// AffectedBatches implements ICollection, and any that are still null add nothing.
        /// </summary>
        public AffectedBatches AffectedBatchesQ46 { get; set; }

        public AffectedBatches AffectedBatchesQ47 { get; set; }

        public AffectedBatches AffectedBatchesQ48 { get; set; }

        public AffectedBatches AffectedBatchesQ49 { get; set; }

        public AffectedBatches AffectedBatchesQ50 { get; set; }
    }

    public class FilteredColumnNotInKeyOfFilteredIndexSnapshot : DBObjectSnapshot
    {
        public FilteredColumnNotInKeyOfFilteredIndexSnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        public DataTable FilteredColumnNotInKeyOfFilteredIndexInfo { get; } = new DataTable();
    }

    /// <summary>
    /// Inherits Edition, which starts as an empty string.
    /// </summary>
    public class ColumnStoreIndexSnapshot : EditionSnapshot
    {
        public ColumnStoreIndexSnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        public DataTable ColumnStoreIndexInfo { get; } = new DataTable();
    }

    /// <summary>
    /// Inherits Edition, which starts as an empty string.
    /// </summary>
    public class HighCPUTimeProcedureSnapshot : EditionSnapshot
    {
        public HighCPUTimeProcedureSnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        public DataTable HighCPUTimeProcedureInfo { get; } = new DataTable();
    }

    public class LargeTableStatsSnapshot : DBObjectSnapshot
    {
        public LargeTableStatsSnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        public DataTable LargeTableStatsInfo { get; } = new DataTable();
    }

    public class HighIndexUpdatesSnapshot : DBObjectSnapshot
    {
        public HighIndexUpdatesSnapshot(SqlConnectionInfo info)
            : base(info)
        {
        }

        /// <summary>
        /// Begins with no columns, like the other plain tables.
        /// </summary>
        public DataTable HighIndexUpdates { get; } = new DataTable();
    }
}
