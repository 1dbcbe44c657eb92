using System;
using System.Management;
using System.Data.SqlClient;
using System.Data;

using BBS.TracerX;

using Melretro.BelreTor.Common.Configuration;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;

using Melretro.BelreTor.Common;
using Melretro.BelreTor.AnalysisEngine.Batches;


namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors {
	/// <summary>
	/// This is an abstract class of the basic collector functionality.
	/// </summary>
	internal abstract class SqlCollector : BaseCollector {

		#region Class Members

		/// <summary>
		/// Reassigned from CommonSettings.Default on every RunCommand call, so it always describes
		/// the server of the most recent run.
		/// </summary>
		protected CommonSettings _server;

		#endregion

		#region Abstract Methods

		/// <summary>
		/// This physically gets the data.  Because it is specific to each collector
		/// it is an abstract method that will be overridden.  This method is usually
		/// implemented in the derived class, so as to communicate the results to the
		/// subscriber via the OnDataEvent method.
		/// </summary>
		/// <param name="rd"></param>
		/// <param name="ellapsed"></param>
		protected abstract void CommandComplete(SqlDataReader rd, long ellapsed);

        /// <summary>
        /// Used to control the command timeout for this specific collector. 
        /// Override this property to assign a specialized value to a collector
        /// </summary>
        protected virtual int CommandTimeout {
            // Base timeout in seconds. SQL batches and WMI searches use the widened value from
            // GetTimeout instead.
            get { return BatchConstants.DefaultCommandTimeout; }
        }

		#endregion

		#region Private Data

		/// <summary>
		/// this is a protected member which holds whether the collector should
		/// retry the command upon error.  This is normally set to true and the
		/// collector will retry.  Set this to FALSE in the constructor of any
		/// derived classes which override this behavior.
		/// </summary>
		protected bool RetryOnError = true;

		/// <summary>
		/// When this is empty, RunCommand runs nothing and calls CommandComplete with a null
		/// reader.
		/// </summary>
		private string _cmdText = string.Empty;

		#endregion

		#region Constructor

		/// <summary>
		/// Default constructor
		/// </summary>
		protected SqlCollector() { }


		/// <summary>
		/// Constructor with execution interval and max snapshots
		/// </summary>
		/// <param name="interval">The interval in seconds between each scheduled run.</param>
		/// <param name="max">The maximum number of snapshots that will be collected.  
		/// If set to zero, the number of snaphots is unlimited.</param>
		protected SqlCollector(int interval, int max) : base(interval, max) { }


		/// <summary>
		/// Constructor with action text, execution interval and max snapshots
		/// </summary>
		/// <param name="cmdText">The text of the SQL command.  This may also be a stored procedure call.</param>
		/// <param name="interval">The interval in seconds between each scheduled run.</param>
		/// <param name="max">The maximum number of snapshots that will be collected.  
		/// If set to zero, the number of snaphots is unlimited.</param>
		protected SqlCollector(string cmdText, int interval, int max) : this(interval, max)
		{
			_cmdText = cmdText;
		}


		#endregion // Constructor

		#region Run Method

		/// <summary>
		/// The Work!  This is the actual work that is done to produce the data and
		/// notify the subscribers.
		/// </summary>
		/// <param name="state"></param>
		protected override void RunInternal(CollectorState state)
		{
			// A null state or a state without a connection is logged and skipped, and no command
			// runs.
			using (Logger.CallEnder ender = _logX.DebugCall(string.Format("{0}.RunInternal", ClassName))) {
				try {
					SqlConnection conn;

					if (state == null) {
						LogInfo("No CollectorState object!");
						return;
					}

					conn = state.Connection;
					if (conn == null) {
						LogInfo("No SqlConnection object!");
						return;
					}

					// Only a SqlException leads to recovery. Any other exception is logged and
					// kept as the collector's, and the next scheduled run still happens.
					try {
						RunCommand(conn);
					} catch (SqlException se) {
						ExceptionLogger.Log(_logX, ClassName + ".RunCommand() Exception ", se);
						// Recovery is tried only when retry is enabled and no earlier recovery has
						// already failed and marked this collector dead.
						if (RetryOnError) {
							if (!IsDead()) {
								RecoverFromSqlException(state.ConnectionInfo, se);
							}
						}
					} catch (Exception e) {
						ExceptionLogger.Log(_logX, ClassName + ".RunInternal() Exception ", e);
						AddException(e);
					}
				} finally {
				}
			}
		}



		/// <summary>
		/// This method does the actually work of setting the command properties and
		/// then executing it.  It is a private method known only to the base class.
		/// </summary>
		/// <param name="conn"></param>
		private void RunCommand(SqlConnection conn)
		{   
			// The cloud checks below act on the settings left by FindCloudServer for this
			// instance.
			_server = CommonSettings.Default;
            _server.FindCloudServer(ConnectionInfo.InstanceName);

			using (SqlCommand cmd = new SqlCommand(_cmdText, conn)) {
				cmd.CommandType = System.Data.CommandType.Text;

				// Every branch adds the same three parameters, so the batch can always refer to
				// @azure, @aws and @dbname. Only the values change: Azure gets master, everything
				// else gets tempdb.
				if (_server != null && _server.IsAzureServer) {
					cmd.Parameters.Add(new SqlParameter("@azure", 1));
					cmd.Parameters.Add(new SqlParameter("@aws", (object)0));
					cmd.Parameters.Add(new SqlParameter("@dbname", "master"));
				}

				else if (_server != null && _server.IsAmazonServer) {
					cmd.Parameters.Add(new SqlParameter("@azure", (object)0));
					cmd.Parameters.Add(new SqlParameter("@aws", 1));
					cmd.Parameters.Add(new SqlParameter("@dbname", "tempdb"));
				}

				else {
					cmd.Parameters.Add(new SqlParameter("@azure", (object)0));
					cmd.Parameters.Add(new SqlParameter("@aws", (object)0));
					cmd.Parameters.Add(new SqlParameter("@dbname", "tempdb"));
				}


                // Uses the widened timeout. A 300-second CommandTimeout gives 660 seconds.
                cmd.CommandTimeout = GetTimeout();

                // With empty command text, derived CommandComplete implementations must accept a
                // null reader.
                if (string.IsNullOrEmpty(cmd.CommandText)) {
                    CommandComplete(null, LastExecutionDuration);
                } else {
                    using (SqlDataReader rd = cmd.ExecuteReader()) {
                        // The below line is here so that the 'using' section
                        //    will catch the exception.
                        // NOT IDEAL, but we have to use 'using' to guarantee 
                        //    a proper 'Close()' method call on our SqlDataReader object.
                        try {
                            // Exceptions from CommandComplete are caught here, so the reader is
                            // still disposed and a parsing failure never starts the SQL recovery
                            // path.
                            CommandComplete(rd, LastExecutionDuration);
                        } catch (Exception e) {
                            ExceptionLogger.Log(string.Format(ClassName + " CommandComplete Exception "), e);
                        }
                    }
                }
			}
		}


        /// <summary>
        /// Gets timeout to use in sqlcommand or ObjectSearcher. Handles CollectorOvertime 
        /// </summary>
        /// <returns></returns>
        protected int GetTimeout() {
            // Twice the base timeout plus one minute. For example, 300 becomes 300 * 2 + 60 = 660
            // seconds.
            return this.CommandTimeout * 2 + 60;
        }





		/// <summary>
		/// This is used to recover from a SQL exception that might be due to a network
		/// glitch or to a restart of the instance.  This will attempt to create a new
		/// connection and then run the command again.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="sqlEx"></param>
		private void RecoverFromSqlException(SqlConnectionInfo info, SqlException sqlEx) {
			// Recovery opens its own connection. It runs the text with the same @azure, @aws and
			// @dbname parameters as RunCommand and with the unwidened CommandTimeout.
			using (Logger.CallEnder ender = _logX.InfoCall(string.Format(ClassName + ".RecoverFromSqlException({0})", sqlEx.Message))) {

				if (info == null) return;

				try {
					using (SqlConnection conn = SQLHelper.GetConnection(info)) {
						_logX.Info(ClassName + " - Recovery connection created.");

						using (SqlCommand cmd = new SqlCommand(_cmdText, conn)) {
							cmd.CommandType = System.Data.CommandType.Text;
							cmd.CommandTimeout = CommandTimeout;
							cmd.Parameters.Add(new SqlParameter("@azure", _server != null && _server.IsAzureServer ? 1 : 0));
							cmd.Parameters.Add(new SqlParameter("@aws", _server != null && !_server.IsAzureServer && _server.IsAmazonServer ? 1 : 0));
							cmd.Parameters.Add(new SqlParameter("@dbname", _server != null && _server.IsAzureServer ? "master" : "tempdb"));

							_logX.Info(ClassName + " - Recovery command created.");

							using (SqlDataReader rd = cmd.ExecuteReader()) {
								_logX.Info(ClassName + " - Recovery command executed.");

								// notify for command complete
								this.CommandComplete(rd, LastExecutionDuration);
								_logX.Info(ClassName + " - Recovery success!");

								// This might seem unneeded, but it seemed to make sad things happen otherwise.
								rd.Close();
							}
						}
					}
				} catch (Exception e) {
					ExceptionLogger.Log(_logX, ClassName + ".RecoverFromSqlException() Exception ", e);

					// Records the original SqlException that started recovery, not the exception
					// from the recovery attempt.
					AddException(sqlEx);

					// write out command
					_logX.Debug(_cmdText);
					// Once dead, RunInternal no longer tries recovery for this collector.
					_dead = true; //  retries are done, and still an exception.
				}
			}
		}

		#endregion // Run Method

		private static Logger _logX = Logger.GetLogger("SqlCollector");
	}
}
