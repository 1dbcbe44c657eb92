/*
 * Tracks the databases and their files from the GetMasterFiles batch and answers questions about
 * them, such as whether any database keeps data or log files on a given logical disk. Each
 * AddSnapshot rebuilds the map from database id to DatabaseInfoSnapshot out of the result table.
 * It then passes the table to the base named-values handling and adds a GetMasterFilesSnapshot
 * that holds the raw table. The lookup methods read the map as the latest collection left it. An
 * exception during a rebuild goes to AddException and can leave the map partly filled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Melretro.BelreTor.AnalysisEngine.Batches;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Metrics;
using LogicalFileInfo = Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Metrics.DatabaseFileInfo;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    // ReSharper disable once InconsistentNaming
    /// <summary>
    /// This class provides all metrics that relates to database files sizes.
    /// </summary>
    internal class DatabaseInfoSnapshotCollector : NamedValuesCollectorBase
    {
        #region members

        /// <summary>
        /// Keyed by database_id and filled only in AddSnapshot.
        /// </summary>
        readonly Dictionary<int, DatabaseInfoSnapshot> _databases = new Dictionary<int, DatabaseInfoSnapshot>();

        #endregion

        #region construction

        public DatabaseInfoSnapshotCollector(ServerVersion ver, int interval, int max) :
            base(BatchFinder.GetBatch("GetMasterFiles", ver), interval, max)
        {
        }

        #endregion

        #region methods

        public override string GetNonObfuscatedClassName()
        {
            return "DatabaseInfoSnapshotCollector";
        }

        /// <summary>
        /// True as soon as any database has a rows-type file on the disk; allLogicalDisks is passed
        /// through to HostedOnLogicalDisk for its own matching.
        /// </summary>
        public bool IsDatabaseDataHostedOnDrive(string lglDisk, IList<string> allLogicalDisks)
        {
            foreach (var database in _databases.Values)
                if (database.HostedOnLogicalDisk(lglDisk, allLogicalDisks, mdf => mdf.TypeId == LogicalFileInfo.FILE_TYPE_ROWS))
                    return true;

            return false;
        }
        /// <summary>
        /// The same search as for data files, limited to log-type files.
        /// </summary>
        public bool IsDatabaseLogsHostedOnDrive(string lglDisk, IList<string> allLogicalDisks)
        {
            foreach (var database in _databases.Values)
                if (database.HostedOnLogicalDisk(lglDisk, allLogicalDisks, mdf => mdf.TypeId == LogicalFileInfo.FILE_TYPE_LOG))
                    return true;

            return false;
        }

        /// <summary>
        /// First throws InvalidOperationException when no database matches, whereas Find yields an
        /// empty sequence.
        /// </summary>
        public DatabaseInfoSnapshot FindFirstDatabase(Func<DatabaseInfoSnapshot, bool> predicate)
        {
            return _databases.Values.First(predicate);
        }

        public IEnumerable<DatabaseInfoSnapshot> Find(Func<DatabaseInfoSnapshot, bool> predicate)
        {
            // Deferred: the filter runs when the result is enumerated, against the map as it is at
            // that time.
            return _databases.Values.Where(predicate);
        }

        protected override void AddSnapshot(DataTable dt)
        {
            try
            {
                DatabaseInfoSnapshot database = null;
                // Each collection replaces the databases of the one before.
                _databases.Clear();

                // Rows must come grouped by database_id: a new entry starts whenever the id
                // differs from the previous row's, so an id that comes back after another would be
                // added twice and Add would throw.
                foreach (DataRow row in dt.Rows)
                {
                    var dbid = DataHelper.ToInt32(row, "database_id");

                    // add new master database
                    if (database == null || database.DatabaseId != dbid)
                    {
                        database = new DatabaseInfoSnapshot(dbid);
                        database.DatabaseName = DataHelper.ToString(row, "dbname");
                        // Only a value of exactly 1 counts as enabled.
                        database.IsAutoShrinkEnabled = DataHelper.ToInt32(row, "is_auto_shrink_on") == 1;
                        _databases.Add(dbid, database);
                    }

                    // Each row is one file, attached to the current database entry.
                    database.AddFile(row);
                }

                base.AddSnapshot(dt);

                // The whole table is also kept raw in its own snapshot, alongside the per-database
                // entries.
                GetMasterFilesSnapshot masterFileNames = new GetMasterFilesSnapshot(ConnectionInfo);
                masterFileNames.DatabaseFileInfo = dt;
                Snapshots.Add(masterFileNames);
                base.AddSnapshot(dt);

            }
            catch (Exception ex)
            {
                // Errors go to AddException instead of propagating, so the caller's collection
                // carries on.
                AddException(ex);
            }
        }

        #endregion
    }
}
