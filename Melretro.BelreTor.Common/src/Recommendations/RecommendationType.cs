/*
 * Names each kind of finding: PageCompression, CpuThemes and CpuMultipleInstances are fixed by
 * their own classes, while TSqlRecommendation and RDSInstanceRecommendation take the kind from
 * their caller.
 */
namespace Melretro.BelreTor.Common.Recommendations
{
    /// <summary>
    /// The kinds of recommendation; a recommendation's ID is its type's name.
    /// </summary>
    public enum RecommendationType
    {
        /// <summary>
        /// No member sets a value, so each member's value is its position, counting from zero.
        /// </summary>
        UnfilteredDelete,
        UnionSetAbuse,
        TwoExpressionCoalesce,
        MemoryPageLifeExpectancyLow,
        MemoryGrantsPending,
        ProcessorUsageHigh,
        CpuThemes,
        CpuMultipleInstances,
        NetworkRetransmitsHigh,
        MaxServerMemoryNotSet,
        DiskQueueLengthHigh,
        PageCompression,
        BlockingLong,
        OpenTransactionLong,
        JobRunningLong,
        Deadlocks,
        LoginPasswordPolicyOff,
        WaitStatsTopWait,
        RDS_INSTANCE_PUBLIC_ACCESS,
        RDS_INSTANCE_MULTI_AVAILABILITY
    }
}
