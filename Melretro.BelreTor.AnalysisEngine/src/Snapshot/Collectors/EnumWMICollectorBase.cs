using System;
using System.Management;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Data.SqlClient;
using System.Linq;

using BBS.TracerX;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;

using Melretro.BelreTor.AnalysisEngine.Snapshot.WMI;
using Melretro.BelreTor.Common;
using Melretro.BelreTor.AnalysisEngine.Batches;

using AE = Melretro.BelreTor.AnalysisEngine;


namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors {
	internal abstract class EnumWMICollectorBase : SqlCollector {

        private string _wmiNamespace;
        private string _wmiClassName;
        private string[] _wmiProperties;



        /// <summary>
        /// The setting is in minutes and is converted to seconds; for example, 5 becomes 300. Zero
        /// or a negative value falls back to the default.
        /// </summary>
        protected override int CommandTimeout {
            get {
                if(AE.Properties.Settings.Default.EnumWMICommandTimeoutInMinutes > 0) {
                    return 60 * AE.Properties.Settings.Default.EnumWMICommandTimeoutInMinutes;
                } else {
                    return BatchConstants.DefaultCommandTimeout;
                }
            }
        }

        /// <summary>
        /// The SQL command text is built from version, namespace, class and properties. It is used
        /// whenever remote WMI is not used.
        /// </summary>
        public EnumWMICollectorBase(ServerVersion ver, string wmiNamespace, string wmiClassName, string[] wmiProperties, int interval, int max)
            : base(BatchFinder.GetEnumWMI(ver, wmiNamespace, wmiClassName, wmiProperties), interval, max) {

            this._wmiNamespace = wmiNamespace;
            this._wmiClassName = wmiClassName;
            this._wmiProperties = wmiProperties;
        }

        /// <summary>
        /// Uses the CIMV2 namespace.
        /// </summary>
        public EnumWMICollectorBase(ServerVersion ver, string wmiClassName, string[] wmiProperties, int interval, int max)
            : this(ver, BatchFinder.WMI_Namespace_CIMV2, wmiClassName, wmiProperties, interval, max) {

        }

        
        




        #region RunInternal Methods

        protected override void RunInternal(CollectorState state) {

            // Falls back to the SQL batch when there is no state, no connection info, or remote
            // WMI is disabled.
            bool useDefaultMethod = false;
            if (state == null) {
                useDefaultMethod = true;
            } else if (state.ConnectionInfo == null) {
                useDefaultMethod = true;
            } else if (state.ConnectionInfo.UseRemoteWmi == false) {
                useDefaultMethod = true;
            }

            if (useDefaultMethod) {
                base.RunInternal(state);
                return;
            }

            try {

                // If no WMI scope can be obtained, it also falls back to the SQL batch.
                ManagementScope scope = state.GetWmiScope(this._wmiNamespace);
                if (scope == null) {
                    base.RunInternal(state);
                    return;
                }

                ObjectQuery q = new ObjectQuery(GetWQL(GetPropertyList()));
                List<WMIObjectProperties> wmiObjs = new List<WMIObjectProperties>();

                EnumerationOptions eOpts = new EnumerationOptions();
                // The searcher gets the same widened timeout as SQL commands, for example 660
                // seconds for a 300-second base.
                eOpts.Timeout = TimeSpan.FromSeconds(GetTimeout());
                // Process this query (bulk query - faster)
                try {
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, q, eOpts)) {
                        WMIObjectProperties props = null;
                        foreach (ManagementObject mo in searcher.Get()) {
                            // One property set per returned instance. A null value becomes an
                            // empty string, and a failed read is recorded as empty so every
                            // property key is present.
                            wmiObjs.Add(props = new WMIObjectProperties());

                            foreach (string prop in this._wmiProperties) {
                                try {
                                    props.AddProp(prop, mo[prop] == null ? string.Empty : mo[prop].ToString());
                                } catch (Exception ex) {
                                    ExceptionLogger.Log(ClassName + string.Format(" - Failed to get property " + prop), ex);
                                    props.AddProp(prop, string.Empty);
                                }

                            }
                        }
                    }
                } catch (ManagementException mex) {

                    // Only InvalidQuery is handled here. Any other management error goes to the
                    // outer catch.
                    if (mex.ErrorCode != ManagementStatus.InvalidQuery) {
                        throw;
                    }
                    // Incase the WMI query IS bad on some machine upgrade,
                    //   but Analysis engine will certainly work if no part of the query fails.
                    // If the ENTIRE query fails, treat it as a wmi namespace error and catch further down the stack.
                    wmiObjs.Clear(); // Do not want to keep any incomplete results from first query     
                    ExceptionLogger.Log(ClassName + string.Format(" - Failed query wmi: {0}", q.QueryString), mex);

                    // The fallback fills the cleared list with a single property set, whatever the
                    // number of instances.
                    RetryQueryForEachProperty(wmiObjs, state); // SEE IF SINGLE PROPERTIES WORK

                }

                // This is the Custom part.  Call a method with a list of the wmi objects.
                this.AddSnapshot(wmiObjs);

            } catch (Exception ex) {
                // With retry disabled the collector is marked dead and the error is only logged.
                // Otherwise the exception propagates to the caller.
                if (RetryOnError == false) {
                    _dead = true;
                    ExceptionLogger.Log(ClassName + " Exception: ", ex);
                } else {
                    throw; // allow throw upline if retryOnError is expected to be captured by the caller.
                }
            }
        }


        /// <summary>
        /// Very slow fallback method.
        /// This should be executed when the bulk query throws a wmi management error.
        /// Typically this means that at least one property is badly formatted or not supported in the code here.
        /// In this case, each property must be queried one by one, because even one bad property kills the bulk query.
        /// </summary>
        /// <param name="wmiObjs"></param>
        /// <param name="state"></param>
        private void RetryQueryForEachProperty(List<WMIObjectProperties> wmiObjs, CollectorState state) {
            LogDebug("RetryQueryForEachProperty() start");
            // All properties go into one shared property set. With several instances, AddProp is
            // called once per instance for each property on that same object.
            ManagementScope scope = state.GetWmiScope(this._wmiNamespace);

            EnumerationOptions eOpts = new EnumerationOptions();
            eOpts.Timeout = TimeSpan.FromSeconds(GetTimeout());


            WMIObjectProperties props = null;
            wmiObjs.Add(props = new WMIObjectProperties());

            foreach (string prop in this._wmiProperties) {

                try {
                    // Querying for EACH wmi property is slow, but should only happen rarely.
                    // Goal is to complete the successful query, then log the failed property.

                    ObjectQuery q = new ObjectQuery(GetWQL(prop));
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, q, eOpts)) {
                        foreach (ManagementObject mo in searcher.Get()) {
                            try {
                                props.AddProp(prop, mo[prop] == null ? string.Empty : mo[prop].ToString());
                            } catch (Exception ex) {
                                ExceptionLogger.Log(ClassName + string.Format(" - Failed to get property " + prop), ex);
                                props.AddProp(prop, string.Empty);
                            }
                        }
                    }

                } catch (Exception ex) {
                    ExceptionLogger.Log(ClassName + string.Format(" - Failed to get property " + prop), ex);
                    props.AddProp(prop, string.Empty);
                }

            }
            LogDebug("RetryQueryForEachProperty() complete");
        }


        /// <summary>
        /// Plain concatenation with no quoting. For properties "A, B" and class C this gives
        /// "select A, B from C".
        /// </summary>
        private string GetWQL(string props) {
            StringBuilder sb = new StringBuilder(256);

            sb.Append("select ");
            sb.Append(props);
            sb.Append(" from ");
            sb.Append(this._wmiClassName);

            return sb.ToString();
        }

        /// <summary>
        /// Null or empty names are skipped. A null array returns an empty list, which makes a query
        /// with no columns.
        /// </summary>
        private string GetPropertyList() {

            if (this._wmiProperties == null) {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder(256);

            foreach (string s in this._wmiProperties) {
                if (string.IsNullOrEmpty(s) == false) {
                    if (sb.Length > 0) {
                        sb.Append(", ");
                    }

                    sb.Append(s);
                }
            }

            return sb.ToString();
        }

        #endregion


        #region Base Collector Methods

        /// <summary>
		/// Parses the "PropertyName: Value" rows of the result into WMI objects
		/// and passes them to AddSnapshot.
		/// </summary>
		/// <param name="rd"></param>
		/// <param name="ellapsed"></param>
		protected override void CommandComplete(SqlDataReader rd, long ellapsed) {
			List<WMIObjectProperties> wmiObjs = new List<WMIObjectProperties>();

			try {
				WMIObjectProperties props = null;

				// Only column 0 is read. Rows without a colon, or with the colon first, are
				// ignored.
				while (rd.Read()) {
					string s = rd.GetString(0);

					// Look for PropertyName: Property Value
					if (s.Contains(':')) {
						// Get property name and value
						int index = s.IndexOf(':');
						if (index > 0) {
							// Skips the colon and one following character, so "Name: x" gives "x".
							// A colon at the very end throws; the catch below then passes on
							// whatever was already parsed.
							string val = s.Substring(index + 2);
							s = s.Substring(0, index);

							// A case-insensitive ObjectInfoAsOf row starts a new object. That row
							// is also stored as a property, and properties before the first such
							// row are discarded.
							if (String.Compare(s, "ObjectInfoAsOf", true) == 0) {
								// Add a new instance
								wmiObjs.Add(props = new WMIObjectProperties());
							}

							if (props != null) {
								props.AddProp(s, val);
							}
						}
					}
				}

			} catch (Exception e) {
				// After an error, the partial list is still passed to AddSnapshot.
				HandleError("EnumWMISnapshotsBase.CommandComplete", e);
			}
			AddSnapshot(wmiObjs);
		}


		/// <summary>
		/// This is a custom method, to be overridden.  This method gets the list of WMI
		/// objects and their properties.  Those can be added to the list of WMI objects
		/// of the derived class.  This method does nothing by default in the base class.
		/// </summary>
		/// <param name="wmiObjects"></param>
		protected virtual void AddSnapshot(List<WMIObjectProperties> wmiObjects) {
			//nothing in base
		}


		#endregion

	}
}
