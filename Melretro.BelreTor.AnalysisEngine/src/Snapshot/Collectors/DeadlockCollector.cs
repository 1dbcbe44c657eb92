/*
 * Reads deadlocks from a two-part batch result. CommandComplete reads the first result set, a
 * single column holding the trace file path, and builds a new DeadlockSnapshot around that path.
 * If a second result set follows, it passes the reader on to the base CommandComplete. AddSnapshot
 * attaches a table of deadlock rows to that snapshot, records the snapshot, and rebuilds the typed
 * list behind DeadlockCount and Deadlocks.
 */
namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    using BBS.TracerX;
    using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
    using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
    using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
    using Melretro.BelreTor.AnalysisEngine.Batches;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;

    internal class DeadlockCollector : NamedValuesCollectorBase
    {
        /// <summary>
        /// Holds only the rows of the most recent table, because AddSnapshot clears it before
        /// refilling.
        /// </summary>
        private List<Melretro.BelreTor.AnalysisEngine.Snapshot.SQL.Deadlock> _deadlocks = new List<Melretro.BelreTor.AnalysisEngine.Snapshot.SQL.Deadlock>();
        /// <summary>
        /// CommandComplete creates this once per command, and AddSnapshot writes into it without
        /// creating one, so it must already exist.
        /// </summary>
        private Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots.DeadlockSnapshot _snapshot;

        private static BBS.TracerX.Logger _logX = BBS.TracerX.Logger.GetLogger("DeadlockCollector");

        internal string TraceFile { get; set; }

        internal int DeadlockCount { get { return _deadlocks.Count; } }

        /// <summary>
        /// Returns the list itself, not a copy, so the next AddSnapshot replaces what a caller
        /// sees.
        /// </summary>
        internal IEnumerable<Melretro.BelreTor.AnalysisEngine.Snapshot.SQL.Deadlock> Deadlocks { get { return _deadlocks; } }

        public DeadlockCollector(ServerVersion ver, int interval, int max)
            : base(BatchFinder.GetBatch("ReadDeadlockTrace", ver), interval, max)
        { }

        public override string GetNonObfuscatedClassName()
        { return "DeadlockCollector"; }

        protected override void CommandComplete(SqlDataReader rd, long ellapsed)
        {
            try
            {
                // With no server info, or when either hosted-service flag is set, nothing is read,
                // logged or created.
                if(_server != null && !_server.IsAmazonServer && !_server.IsAzureServer)
                {
                    // Only the first row is read, and only when the result set has exactly one
                    // column. Its value is taken as the trace file path. A result set with no
                    // rows, or with two columns, goes to the error log instead.
                    if (rd.Read() && rd.FieldCount == 1)
                    {
                        // create the full snapshot header

                        _snapshot = new DeadlockSnapshot(this.ServerName);

                        _snapshot.TraceFile = rd.ToString(0);

                        // Set the tracefile to be read
                        TraceFile = _snapshot.TraceFile;

                        _logX.Info("Processing deadlocks from tracefile: ", _snapshot.TraceFile);

                        // advance to the deadlock graph results
                        if (rd.NextResult())
                        {
                            // The reader is now on the second result set, so the base class gets
                            // it past the trace-file row.
                            _logX.Info("Processing deadlocks from tracefile: ", _snapshot.TraceFile);
                            // set up for the next result set to be read
                            base.CommandComplete(rd, ellapsed);
                        }
                        else
                        {
                            _logX.Error("Unable to read from tracefile: ", _snapshot.TraceFile);
                        }
                    }
                    else
                    {
                        _logX.Error("Suitable deadlock trace not found");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the base call, is passed to HandleError under
                // this method's label and is not rethrown.
                HandleError("DeadlockCollector.CommandComplete", ex);
            }
        }

        protected override void AddSnapshot(DataTable dt)
        {
            _snapshot.Deadlock = dt;

            // add to our list of snapshots
            Snapshots.Add(_snapshot);

            // Re-populate our snapshot member each time. This completely replaces the contents
            // so make sure to clear the array first
            _deadlocks.Clear();

            // Adds one Deadlock per row, so a table of 3 rows leaves DeadlockCount at 3, whatever
            // earlier tables held. This override does not call base.AddSnapshot.
            foreach (DataRow dr in dt.Rows)
            {
                Melretro.BelreTor.AnalysisEngine.Snapshot.SQL.Deadlock deadlock = new Melretro.BelreTor.AnalysisEngine.Snapshot.SQL.Deadlock(dr);
                _deadlocks.Add(deadlock);
            }
        }

    }
}
