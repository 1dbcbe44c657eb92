using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.SQL
{
    /// <summary>
    /// One sample of the server's counters: the one row of the SampleServerResources batch. The
    /// *Count columns are cumulative; the waiting-task columns count the tasks waiting when the
    /// sample was taken.
    /// </summary>
    internal class SampledServerResources
    {
        public SampledServerResources(DataTable dt)
        {
            if (dt.Rows.Count == 0)
            {
                return;
            }
            DataRow row = dt.Rows[0];
            SampleTime = row.ToDateTime("SampleTime");
            UserConnections = row.ToUInt64("UserConnections");
            BatchRequestsCount = row.ToUInt64("BatchRequestsCount");
            PageSplitsCount = row.ToUInt64("PageSplitsCount");
            PagesAllocatedCount = row.ToUInt64("PagesAllocatedCount");
            SqlCompilationsCount = row.ToUInt64("SqlCompilationsCount");
            SqlRecompilationsCount = row.ToUInt64("SqlRecompilationsCount");
            PacketsCount = row.ToUInt64("PacketsCount");
            MemoryGrantsPending = row.ToUInt64("MemoryGrantsPending");
            PageLifeExpectancy = row.ToUInt64("PageLifeExpectancy");
            BufferCacheHitRatio = row.ToDouble("BufferCacheHitRatio");
            NetWaits = row.ToUInt64("NetWaits");
            IoWaits = row.ToUInt64("IoWaits");
            TotalWaits = row.ToUInt64("TotalWaits");
            TempDbMetadataWaits = row.ToLong("TempDbMetadataWaits");
        }

        public DateTime SampleTime { get; private set; }
        public ulong UserConnections { get; private set; }
        public ulong BatchRequestsCount { get; private set; }
        public ulong PageSplitsCount { get; private set; }
        public ulong PagesAllocatedCount { get; private set; }
        public ulong SqlCompilationsCount { get; private set; }
        public ulong SqlRecompilationsCount { get; private set; }

        /// <summary>
        /// Packets sent and received since the server started.
        /// </summary>
        public ulong PacketsCount { get; private set; }
        public ulong MemoryGrantsPending { get; private set; }

        /// <summary>
        /// Seconds.
        /// </summary>
        public ulong PageLifeExpectancy { get; private set; }

        /// <summary>
        /// Percent.
        /// </summary>
        public double BufferCacheHitRatio { get; private set; }
        public ulong NetWaits { get; private set; }
        public ulong IoWaits { get; private set; }
        public ulong TotalWaits { get; private set; }
        public long TempDbMetadataWaits { get; private set; }
    }

    /// <summary>
    /// The samples in collection order. Rates are per second between the first and the newest
    /// sample (0 until there are two); Last* read the newest sample; Sum* add up every sample.
    /// </summary>
    internal class SampledServerResourcesSnapshots : List<SampledServerResources>
    {
        private ulong PerSecond(Func<SampledServerResources, ulong> counter)
        {
            double seconds = Count > 1 ? (this[Count - 1].SampleTime - this[0].SampleTime).TotalSeconds : 0;
            return seconds > 0 ? (ulong)Math.Round(((double)counter(this[Count - 1]) - counter(this[0])) / seconds) : 0;
        }

        private SampledServerResources Newest
        {
            get { return Count > 0 ? this[Count - 1] : null; }
        }

        private ulong Sum(Func<SampledServerResources, ulong> value)
        {
            ulong sum = 0;
            ForEach(s => sum += value(s));
            return sum;
        }

        public ulong Connections { get { return Newest == null ? 0 : Newest.UserConnections; } }

        public ulong AvgBatchReqSec { get { return PerSecond(s => s.BatchRequestsCount); } }

        public ulong AvgPageSplitsSec { get { return PerSecond(s => s.PageSplitsCount); } }

        public ulong AvgPagesAllocatedSec { get { return PerSecond(s => s.PagesAllocatedCount); } }

        public ulong AvgSqlCompilationsSec { get { return PerSecond(s => s.SqlCompilationsCount); } }

        public ulong AvgSqlRecompilationsSec { get { return PerSecond(s => s.SqlRecompilationsCount); } }

        /// <summary>
        /// The mean of the sampled pending grants.
        /// </summary>
        public ulong AvgMemoryGrantsPending { get { return Count > 0 ? Sum(s => s.MemoryGrantsPending) / (ulong)Count : 0; } }

        public ulong LastPageLifeExpectancy { get { return Newest == null ? 0 : Newest.PageLifeExpectancy; } }

        public double LastBufferCacheHitRatio { get { return Newest == null ? 0 : Newest.BufferCacheHitRatio; } }

        public ulong SumNetWaits { get { return Sum(s => s.NetWaits); } }

        public ulong SumNonNetWaits { get { return Sum(s => s.TotalWaits - Math.Min(s.NetWaits, s.TotalWaits)); } }

        /// <summary>
        /// Packets sent and received between the first and the newest sample.
        /// </summary>
        public ulong SumPackSentAndReceived { get { return Count > 1 ? this[Count - 1].PacketsCount - this[0].PacketsCount : 0; } }

        public ulong SumIoWaits { get { return Sum(s => s.IoWaits); } }

        public ulong SumTotalWaits { get { return Sum(s => s.TotalWaits); } }

        public long SumTempDbMetadataWaits { get { return this.Sum(s => s.TempDbMetadataWaits); } }

        /// <summary>
        /// Samples in which a task waited on tempdb's metadata.
        /// </summary>
        public int TempDbMetadataWaitingSampleCounts { get { return this.Count(s => s.TempDbMetadataWaits > 0); } }
    }
}
