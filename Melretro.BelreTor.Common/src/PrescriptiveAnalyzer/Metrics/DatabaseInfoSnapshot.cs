using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;

namespace Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Metrics
{
    /// <summary>
    /// A file of a database (a row of sys.master_files).
    /// </summary>
    public class DatabaseFileInfo
    {
        /// <summary>
        /// sys.master_files.type of a data file and of a log file.
        /// </summary>
        public const int FILE_TYPE_ROWS = 0;
        public const int FILE_TYPE_LOG = 1;

        public DatabaseFileInfo(DataRow row)
        {
            TypeId = row.ToInt32("type");
            Name = row.ToString("name");
            PhysicalName = row.ToString("physical_name");
        }

        public int TypeId { get; private set; }

        public string Name { get; private set; }

        public string PhysicalName { get; private set; }
    }

    /// <summary>
    /// A database and its files.
    /// </summary>
    public class DatabaseInfoSnapshot
    {
        private readonly List<DatabaseFileInfo> _files = new List<DatabaseFileInfo>();

        public DatabaseInfoSnapshot(int databaseId)
        {
            DatabaseId = databaseId;
        }

        public int DatabaseId { get; private set; }

        public string DatabaseName { get; set; }

        public bool IsAutoShrinkEnabled { get; set; }

        public void AddFile(DataRow row)
        {
            _files.Add(new DatabaseFileInfo(row));
        }

        /// <summary>
        /// Whether a file the filter picks lies on the logical disk: the disk of a file is the
        /// longest of all the logical disks (e.g. C:\ and a mount point C:\Data\) its path starts
        /// with.
        /// </summary>
        public bool HostedOnLogicalDisk(string logicalDisk, IList<string> allLogicalDisks, Func<DatabaseFileInfo, bool> filter)
        {
            foreach (DatabaseFileInfo file in _files.Where(filter))
            {
                string disk = allLogicalDisks
                    .Where(d => file.PhysicalName.StartsWith(d, StringComparison.OrdinalIgnoreCase))
                    .OrderByDescending(d => d.Length)
                    .FirstOrDefault();
                if (string.Equals(disk, logicalDisk, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
