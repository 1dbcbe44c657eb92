/*
 * Checks two server-level settings and adds a recommendation for each one found wanting: the
 * configured max server memory against the machine's physical memory, and, when an RDS instance
 * was read, its public access and Multi-AZ flags. Each check runs only when its own collector
 * counts as collected, so one collector that did not run never blocks the other check.
 */
using Melretro.BelreTor.Common.Recommendations;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Analyzers
{
    /// <summary>
    /// Looks at the server's own settings: max server memory against the machine's memory; on
    /// Amazon RDS, whether its DB instance is publicly accessible and whether it runs Multi-AZ.
    /// </summary>
    internal class ServerAnalyzer : SnapshotAnalyzerBase
    {
        public ServerAnalyzer() : base("Server") { }

        protected override void Analyze(SnapshotCommonRecommendations common, SnapshotCollector sc)
        {
            ulong physicalMB = sc.Current.TotalPhysicalMemory / (1024 * 1024);
            // Integer division rounds down to whole MB, and a physicalMB of 0 means memory was not
            // read, so the check is skipped. With 16 GiB, physicalMB is 16384, so a max memory
            // setting of 16384 or more is flagged.
            if (Collected(sc.ServerPropertiesCollector) && physicalMB > 0 && sc.ServerPropertiesCollector.MaxServerMemory >= physicalMB)
            {
                Add(RecommendationType.MaxServerMemoryNotSet, sc.ServerPropertiesCollector.MaxServerMemory, physicalMB);
            }
            if (Collected(sc.RDSDBInstanceCollector) && sc.RDSDBInstanceCollector.RDSDBInstances != null)
            {
                RDSDBInstance instance = sc.RDSDBInstanceCollector.RDSDBInstances;
                if (instance.PubliclyAccessible)
                {
                    Add(new RDSInstanceRecommendation(RecommendationType.RDS_INSTANCE_PUBLIC_ACCESS, instance.InstanceName, string.Join(", ", instance.IpRanges)));
                }
                if (!instance.MultiAZ)
                {
                    Add(new RDSInstanceRecommendation(RecommendationType.RDS_INSTANCE_MULTI_AVAILABILITY, instance.InstanceName));
                }
            }
        }
    }
}
