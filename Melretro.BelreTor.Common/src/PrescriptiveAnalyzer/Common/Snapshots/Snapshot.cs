using System.Collections;
using System.Data;
using System.Reflection;
using Melretro.BelreTor.Common.Configuration;

namespace Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots
{
    /// <summary>
    /// What one collector or analyzer read from a server at one time, kept as the tables it read.
    /// </summary>
    public abstract class Snapshot
    {
        protected Snapshot(string serverName)
        {
            ServerName = serverName;
        }

        /// <summary>
        /// For the server and database the connection info names.
        /// </summary>
        protected Snapshot(SqlConnectionInfo info)
            : this(info == null ? null : info.InstanceName)
        {
            DatabaseName = info == null ? null : info.DatabaseName;
        }

        public string ServerName { get; private set; }

        public string DatabaseName { get; set; }

        /// <summary>
        /// The rows the snapshot holds: the rows of its tables and the items of its lists.
        /// </summary>
        public virtual int RowCount
        {
            get
            {
                int rows = 0;
                foreach (PropertyInfo property in GetType().GetProperties())
                {
                    object value = typeof(DataTable).IsAssignableFrom(property.PropertyType) || typeof(ICollection).IsAssignableFrom(property.PropertyType) ? property.GetValue(this) : null;
                    rows += value is DataTable table ? table.Rows.Count : value is ICollection items ? items.Count : 0;
                }
                return rows;
            }
        }

        /// <summary>
        /// An empty table with the given (text) columns, for snapshots whose rows are filled by name.
        /// </summary>
        protected static DataTable Table(params string[] columns)
        {
            DataTable table = new DataTable();
            foreach (string column in columns)
            {
                table.Columns.Add(column);
            }
            return table;
        }
    }
}
