using System;
using System.Collections.Generic;
using Melretro.BelreTor.Common.Configuration;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    using Snapshot = Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots.Snapshot;

    /// <summary>
    /// A source of snapshot data that the snapshot collector runs on its schedule.
    /// </summary>
    internal interface ICollector
    {
        SqlConnectionInfo ConnectionInfo { get; set; }

        /// <summary>
        /// Snapshots of the runs since the list was last cleared.
        /// </summary>
        List<Snapshot> Snapshots { get; }

        bool IsTimeToExecute { get; }

        DateTime NextTimeToExecute { get; }

        int ExecutionCount { get; }

        bool IsDataValid { get; }

        bool HasException { get; }

        string ClassName { get; }

        void Run(CollectorState state);

        IEnumerable<Exception> GetExceptions();
    }
}
