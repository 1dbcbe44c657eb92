/*
 * Collects one WMI class as a two-column Name/Value table and hands it to the derived class's
 * AddSnapshot. When the state carries connection info that asks for remote WMI, RunInternal
 * queries the class directly through the state's management scope. Otherwise it defers to the base
 * collector, which runs the query text produced by BatchFinder.GetWMIObjProps. If the combined
 * query is rejected as invalid, each property is queried on its own instead. Failures either stop
 * further collection or are rethrown, depending on RetryOnError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.BelreTor.AnalysisEngine.Batches;
using Melretro.BelreTor.AnalysisEngine.Snapshot.WMI;
using Melretro.BelreTor.Common;
using System.Data;
using BBS.TracerX;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    internal abstract class WmiNamedValuesCollectorBase : NamedValuesCollectorBase
    {
        private string _wmiClassName;
        private string[] _wmiProperties;
        /// <summary>
        /// When true, the WQL is limited to the instance whose Name equals the physical NetBIOS
        /// name of the connected server.
        /// </summary>
        private bool _appendMachineName;

        public WmiNamedValuesCollectorBase(ServerVersion ver, string wmiClassName, string[] wmiProperties, int interval, int max)
            : this(ver, wmiClassName, wmiProperties, false, interval, max)
        { }

        public WmiNamedValuesCollectorBase(ServerVersion ver, string wmiClassName, string[] wmiProperties, bool appendMachineName, int interval, int max)
            : base(BatchFinder.GetWMIObjProps(ver, wmiClassName, wmiProperties, appendMachineName), interval, max)
        {
            _wmiClassName = wmiClassName;
            _wmiProperties = wmiProperties;
            _appendMachineName = appendMachineName;
        }

        /// <summary>
        /// Works like the string overload, except that the property names are taken from the Name
        /// of each entry.
        /// </summary>
        public WmiNamedValuesCollectorBase(ServerVersion ver, string wmiClassName, BatchFinder.WmiObjectNameType[] wmiProperties, bool appendMachineName, int interval, int max)
            : base(BatchFinder.GetWMIObjProps(ver, wmiClassName, wmiProperties, appendMachineName), interval, max)
        {
            _wmiClassName = wmiClassName;
            _wmiProperties = GetPropertyNames(wmiProperties);
            _appendMachineName = appendMachineName;
        }

        private string[] GetPropertyNames(BatchFinder.WmiObjectNameType[] wmiProperties)
        {
            // A null array and an empty array both give null rather than an empty array.
            if (wmiProperties == null) return null;
            if (wmiProperties.Count() <= 0) return null;
            List<string> ret = new List<string>(wmiProperties.Count());
            foreach (BatchFinder.WmiObjectNameType prop in wmiProperties)
            {
               ret.Add(prop.Name); 
            }
            return ret.ToArray();
        }
        
        protected override void RunInternal(CollectorState state)
        {
            bool noWmi = false;
            // A null state, missing connection info, or a connection not set for remote WMI sends
            // collection through the base collector's path.
            if (state == null)
            {
                noWmi = true;
            }
            else if (state.ConnectionInfo == null)
            {
                noWmi = true;
            }
            else if (!state.ConnectionInfo.UseRemoteWmi)
            {
                noWmi = true;
            }
            if (noWmi)
            {
                base.RunInternal(state);
                return;
            }
            try
            {
                ManagementScope scope = state.GetWmiScope();

                // if scope is null then something is wrong, so fall back to the base collection
                if (scope == null)
                {
                    base.RunInternal(state);
                    return;    
                }
                
                // Selects all properties in one query; for properties A and B on class X this is
                // "select A, B from X".
                string wql = GetWQL(state, GetPropertyList());
                ObjectQuery query = new ObjectQuery(wql);
                DataTable dt = new DataTable();
                dt.Columns.Add("Name");
                dt.Columns.Add("Value");
                DataRow dr;
                EnumerationOptions options = new EnumerationOptions();
                // GetTimeout is in seconds, and the per-property retry applies the same limit.
                options.Timeout = TimeSpan.FromSeconds(GetTimeout());
                try
                {
                    using (ManagementObjectSearcher mos = new ManagementObjectSearcher(scope, query, options))
                    {
                        foreach (ManagementObject os in mos.Get())
                        {
                            // Each returned object adds one row per property, so two objects and
                            // three properties give six rows; a null value is stored as an empty
                            // string.
                            foreach (string prop in _wmiProperties)
                            {
                                try
                                {
                                    dr = dt.NewRow();
                                    dr["Name"] = prop;
                                    dr["Value"] = os[prop] == null ? string.Empty: os[prop].ToString();
                                    dt.Rows.Add(dr);
                                }
                                catch (Exception ex)
                                {
                                    // A property that fails is logged and skipped, and the
                                    // remaining properties of that object still get rows.
                                    ExceptionLogger.Log(ClassName + string.Format(" - Failed to get property " + prop), ex);

                                }
                            }
                        }                        
                    }
                }
                catch (ManagementException mex)
                {
                    // in some environments, we will need to retry by checking out each property
                    if (mex.ErrorCode != ManagementStatus.InvalidQuery)
                    {
                        // since this is not a query problem, throw it further down.
                        throw;
                    }
                    // clear this data table out before we retry
                    dt.Rows.Clear();
                    ExceptionLogger.Log(ClassName + string.Format(" - Failed query wmi: {0}", query.QueryString), mex);
                    // Properties that succeed on their own still produce rows, while the ones that
                    // fail are only logged.
                    RetryQueryForEachProperty(dt, state);
                }
                // Rows are committed before the table is passed on, so derived classes see them as
                // unchanged.
                dt.AcceptChanges();
                AddSnapshot(dt);
            }
            catch (Exception ex)
            {
                // Exceptions from the scope, the query, the retry or AddSnapshot all land here.
                if (!RetryOnError)
                {
                    _dead = true;   // don't collect anymore
                    ExceptionLogger.Log(ClassName + " Exception: ", ex);
                }
                else
                {
                    throw;  // let the Collector() handle this method.
                }
            }
        }

        /// <summary>
        /// Queries each property in its own statement, such as "select A from X", and adds a
        /// Name/Value row per returned object. A property whose query throws is logged and skipped,
        /// so the table can end up with only some of the properties.
        /// </summary>
        private void RetryQueryForEachProperty(DataTable dt, CollectorState state)
        {
            LogDebug("RetryQueryForEachProperty() start");
            // Fetches the scope again from the state rather than reusing the one from RunInternal.
            ManagementScope scope = state.GetWmiScope();
            DataRow dr;
            EnumerationOptions options = new EnumerationOptions();
            options.Timeout = TimeSpan.FromSeconds(GetTimeout());
            foreach (string s in _wmiProperties)
            {
                try
                {
                    ObjectQuery query = new ObjectQuery(GetWQL(state, s));
                    using (ManagementObjectSearcher mos = new ManagementObjectSearcher(scope, query, options))
                    {
                        foreach (ManagementObject os in mos.Get())
                        {
                            dr = dt.NewRow();
                            dr["Name"] = s;
                            dr["Value"] = os[s] == null ? string.Empty : os[s].ToString();
                            dt.Rows.Add(dr);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionLogger.Log(ClassName + string.Format(" - Failed to get property " + s), ex);
                }
            }
            LogDebug("RetryQueryForEachProperty() complete");
        }

        /// <summary>
        /// Builds "select &lt;props&gt; from &lt;class&gt;", dropping a trailing "=@" from the
        /// class name, so "Win32_PerfRawData_PerfNet_Redirector=@" becomes
        /// "Win32_PerfRawData_PerfNet_Redirector".
        /// </summary>
        private string GetWQL(CollectorState state, string props)
        {
            StringBuilder wql = new StringBuilder(256);
            wql.Append("select ");
            wql.Append(props);
            wql.Append(" from ");
            wql.Append(_wmiClassName.EndsWith("=@") ? _wmiClassName.Substring(0, _wmiClassName.Length - 2) : _wmiClassName);
            // The where clause is added only when requested and a connection exists; if the name
            // lookup throws, it is logged and the query runs without the filter.
            if (_appendMachineName && state.Connection != null)
            {
                try
                {
                    wql.Append(" where Name='" + EscapeWqlString(SQLHelper.GetComputerNamePhysicalNetBIOS(state.Connection)) + "'");
                }
                catch (Exception ex)
                {
                    ExceptionLogger.Log(string.Format("WmiNamedValuesCollectorBase.GetWQL({0}) - Failed to get computer name", props), ex);
                }
            }
            return wql.ToString();
        }

        /// <summary>
        /// Doubles backslashes first and then escapes single quotes, so the backslash added for a
        /// quote is not doubled again; A\B'C becomes A\\B\'C.
        /// </summary>
        private static string EscapeWqlString(string value)
        {
            if (value == null) return null;
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Joins the non-empty names with ", ", so ["A", "", "B"] gives "A, B"; a null array gives
        /// an empty string.
        /// </summary>
        private string GetPropertyList()
        {
            if (_wmiProperties == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder(256);
            foreach (string s in _wmiProperties)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    if (sb.Length > 0) sb.Append(", ");
                    sb.Append(s);
                }
            }
            return sb.ToString();
        }
    }
}
