/*
 * Holds the per-connection state shared by DMV collectors: the SQL connection, its connection info
 * and a cache of WMI management scopes keyed by namespace. GetWmiScope builds a scope the first
 * time a namespace is asked for and returns the cached one on later calls. It takes the WMI
 * connection details from ConnectionInfo or, when those are absent, the machine name reported by
 * the SQL connection. One lock serializes all cache access, so concurrent callers share one scope
 * per namespace.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Data.SqlClient;
using Melretro.BelreTor.Common.Configuration;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;

// ReSharper disable InconsistentNaming

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    /// <summary>
    /// Represents the state for DMV queries (connection, SqlConenction and Wmi scope).
    /// </summary>
    internal class CollectorState
    {
        #region members

        /// <summary>
        /// A public field set apart from the constructor; while it is null, scopes use the machine
        /// name from the connection.
        /// </summary>
        public SqlConnectionInfo ConnectionInfo;
        public SqlConnection Connection;

        /// <summary>
        /// Created lazily under the lock on the first scope request.
        /// </summary>
        Dictionary<string, ManagementScope> _mapNamespaceToScope;

        WmiConnectionInfo _info;

        private readonly object _lockScope = new object();

        #endregion

        #region construction

        public CollectorState(SqlConnection conn)
        {
            Connection = conn;
        }

        #endregion

        #region methods

        public ManagementScope GetWmiScope()
        {
            return GetWmiScope(WmiHelper.WMI_Namespace_CIMV2);
        }

        public ManagementScope GetWmiScope(string wmiNamespace)
        {
            ManagementScope existingScope;
            // The lock covers creating the map, resolving _info and inserting, so two callers
            // cannot both add the same namespace.
            lock (_lockScope)
            {
                if (_mapNamespaceToScope == null)
                {
                    _mapNamespaceToScope = new Dictionary<string, ManagementScope>();
                }

                // Resolved again on every call, but it only affects namespaces not yet cached; a
                // cached scope keeps the details it was built with.
                _info = ConnectionInfo != null ? ConnectionInfo.WmiConnectionInfo : null;

                if (_info == null)
                {
                    _info = new WmiConnectionInfo();
                    // A failure to read the machine name is logged, and the scope is then built
                    // from a WmiConnectionInfo whose machine name was never set.
                    try
                    {
                        _info.MachineName = SQLHelper.GetMachineName(Connection);
                    }
                    catch (Exception ex)
                    {
                        Common.ExceptionLogger.Log(String.Format("GetWmiScope({0}) Exception:", wmiNamespace), ex);
                    }
                }

                if (!_mapNamespaceToScope.TryGetValue(wmiNamespace, out existingScope))
                {
                    _mapNamespaceToScope.Add(wmiNamespace, existingScope = WmiHelper.GetManagementScope(wmiNamespace, _info));
                }
            }

            return existingScope;
        }

        #endregion
    }
}
