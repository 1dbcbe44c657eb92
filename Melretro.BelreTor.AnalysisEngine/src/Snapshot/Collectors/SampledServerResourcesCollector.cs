/*
 * Gathers sampled server-resource counters. Each table passed to AddSnapshot is parsed into a
 * SampledServerResources entry in the _snapshots aggregate. The same table is also kept raw in a
 * new SampleServerResourcesSnapshot added to Snapshots. The older read-only properties do no work
 * of their own: each reads one member of _snapshots, so what they return depends on the entries
 * added up to that moment.
 */
namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
    using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
    using Melretro.BelreTor.AnalysisEngine.Batches;
    using Melretro.BelreTor.AnalysisEngine.Snapshot.SQL;
    using System.Data;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    internal class SampledServerResourcesCollector : NamedValuesCollectorBase
    {
        /// <summary>
        /// Gains one entry per AddSnapshot call and is never cleared, so it spans the collector's
        /// whole life.
        /// </summary>
        private Melretro.BelreTor.AnalysisEngine.Snapshot.SQL.SampledServerResourcesSnapshots _snapshots = new Melretro.BelreTor.AnalysisEngine.Snapshot.SQL.SampledServerResourcesSnapshots();
        /// <summary>
        /// Replaced on every AddSnapshot and holds only the latest one. Earlier ones stay reachable
        /// through Snapshots.
        /// </summary>
        private Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots.SampleServerResourcesSnapshot _snapshot;

        /// <summary>
        /// Asks _snapshots for its first entry, so before any AddSnapshot call there is none to
        /// return.
        /// </summary>
        public Melretro.BelreTor.AnalysisEngine.Snapshot.SQL.SampledServerResources FirstSnapshot { get { return _snapshots.First(); } }

        #region Old Properties for Backward Compatibility

        /// <summary>
        /// The Avg, Sum and Last values come from _snapshots; this collector does no arithmetic of
        /// its own.
        /// </summary>
        public ulong Connections { get { return _snapshots.Connections; } }

        public ulong BatchReqSec { get { return _snapshots.AvgBatchReqSec; } }

        public ulong PageSplitsSec { get { return _snapshots.AvgPageSplitsSec; } }

        public ulong PagesAllocatedSec { get { return _snapshots.AvgPagesAllocatedSec; } }

        public ulong MemoryGrantsPending { get { return _snapshots.AvgMemoryGrantsPending; } }

        public ulong LastPageLifeExpectancy { get { return _snapshots.LastPageLifeExpectancy; } }

        public double LastBufferCacheHitRatio { get { return _snapshots.LastBufferCacheHitRatio; } }

        public ulong SqlCompilationsSec { get { return _snapshots.AvgSqlCompilationsSec; } }

        public ulong SqlRecompilationsSec { get { return _snapshots.AvgSqlRecompilationsSec; } }

        public ulong SumNetWaits { get { return _snapshots.SumNetWaits; } }

        public ulong SumNonNetWaits { get { return _snapshots.SumNonNetWaits; } }

        public ulong SumPackSentAndReceived { get { return _snapshots.SumPackSentAndReceived; } }

        public ulong SumIoWaits { get { return _snapshots.SumIoWaits; } }

        public ulong SumTotalWaits { get { return _snapshots.SumTotalWaits; } }

        public long SumTempDbMetadataWaits { get { return _snapshots.SumTempDbMetadataWaits; } }

        public int TempDbMetadataWaitingSampleCounts { get { return _snapshots.TempDbMetadataWaitingSampleCounts; } }

        #endregion

        public SampledServerResourcesCollector(ServerVersion ver, int interval, int max) :
            base(BatchFinder.GetBatch("SampleServerResources", ver), interval, max)
        {
        }

        public override string GetNonObfuscatedClassName()
        { return "SampledServerResourcesCollector"; }

        [SuppressMessage("Microsoft.Portability", "CA1903:UseOnlyApiFromTargetedFramework", MessageId = "System.Data.DataTable.Columns", Justification = "Files are common to .Net 3 and .Net 4")]
        protected override void AddSnapshot(DataTable dt)
        {
            _snapshot = new SampleServerResourcesSnapshot(this.ConnectionInfo);
            // The same table feeds both the parsed aggregate and the raw snapshot.
            _snapshots.Add(new SampledServerResources(dt));
            _snapshot.SampleServerResources = dt;

            // Here base.AddSnapshot runs before the snapshot joins Snapshots, the reverse of the
            // order in the long-running-job collector.
            base.AddSnapshot(dt);
            Snapshots.Add(_snapshot);
        }

    }
}
