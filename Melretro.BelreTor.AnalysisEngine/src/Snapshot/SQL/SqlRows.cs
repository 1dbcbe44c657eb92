using System;
using System.Data;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.SQL
{
    /// <summary>
    /// An open transaction (a row of the LongRunningTransactions batch).
    /// </summary>
    internal class OpenTransaction
    {
        public OpenTransaction(DataRow row)
        {
            TID = row.ToLong("transaction_id");
            SPID = row.ToInt32("session_id");
            Database = row.ToString("database_name");
            Duration = TimeSpan.FromSeconds(row.ToLong("duration_seconds"));
        }

        public long TID { get; private set; }
        public int SPID { get; private set; }
        public string Database { get; private set; }

        /// <summary>
        /// How long the transaction had been open when it was read.
        /// </summary>
        public TimeSpan Duration { get; private set; }
    }

    /// <summary>
    /// The buffer counters of one NUMA node (a row of the NUMANodeCounters batch).
    /// </summary>
    internal class NUMANodeCounters
    {
        public NUMANodeCounters(DataRow row)
        {
            Node = row.ToString("node");
            PageLifeExpectancy = row.ToLong("page_life_expectancy");
        }

        public string Node { get; private set; }

        /// <summary>
        /// Seconds.
        /// </summary>
        public long PageLifeExpectancy { get; private set; }
    }

    /// <summary>
    /// An agent job running longer than it usually does (a row of the LongRunningJobs batch).
    /// </summary>
    internal class LongRunningJob
    {
        public LongRunningJob(DataRow row)
        {
            JobName = row.ToString("job_name");
            RunningSeconds = row.ToLong("running_seconds");
            AverageSeconds = row.ToLong("average_seconds");
        }

        public string JobName { get; private set; }
        public long RunningSeconds { get; private set; }

        /// <summary>
        /// How long the job's runs in its history took on average.
        /// </summary>
        public long AverageSeconds { get; private set; }
    }

    /// <summary>
    /// A deadlock the server's trace recorded (a row of the ReadDeadlockTrace batch).
    /// </summary>
    internal class Deadlock
    {
        public Deadlock(DataRow row)
        {
            Time = row.ToDateTime("deadlock_time");
            Graph = row.ToString("deadlock_graph");
        }

        public DateTime Time { get; private set; }

        /// <summary>
        /// The deadlock graph XML.
        /// </summary>
        public string Graph { get; private set; }
    }

    /// <summary>
    /// An index (or heap, without index name) that page compression would make much smaller (a
    /// row of the GetCompressionCandidates batch).
    /// </summary>
    internal class PageCompressionCandidate
    {
        public PageCompressionCandidate(DataRow row)
        {
            DatabaseName = row.ToString("database_name");
            SchemaName = row.ToString("schema_name");
            TableName = row.ToString("table_name");
            IndexName = row.ToString("index_name");
            CurrentSizeKB = row.ToLong("current_size_kb");
            CompressedSizeKB = row.ToLong("compressed_size_kb");
        }

        public string DatabaseName { get; private set; }
        public string SchemaName { get; private set; }
        public string TableName { get; private set; }
        public string IndexName { get; private set; }
        public long CurrentSizeKB { get; private set; }

        /// <summary>
        /// The size page compression is estimated to bring it to.
        /// </summary>
        public long CompressedSizeKB { get; private set; }
    }

    /// <summary>
    /// An index with a low fill factor (a row of the GetWorstFillFactorIndexes batch).
    /// </summary>
    internal class WorstDatabaseFillFactorSnapshot
    {
        public WorstDatabaseFillFactorSnapshot(DataRow row)
        {
            Database = row.ToString("database_name");
            Schema = row.ToString("schema_name");
            Table = row.ToString("table_name");
            Index = row.ToString("index_name");
            FillFactor = row.ToInt32("fill_factor");
        }

        public string Database { get; private set; }
        public string Schema { get; private set; }
        public string Table { get; private set; }
        public string Index { get; private set; }

        /// <summary>
        /// Percent.
        /// </summary>
        public int FillFactor { get; private set; }
    }
}
