/*
 * Holds the server-level configuration read by the version-specific ServerProperties batch and
 * exposes each setting as a typed property. Each time AddSnapshot receives a result table, it
 * wraps the table in a new ConfigurationSnapshot, parses it into a ServerProperties object and
 * records the snapshot, so the getters read whatever table arrived last. Until the first table
 * arrives, each getter that reads the parsed object returns a neutral default: an empty string, 0
 * or false. WindowsVersionNum parses the Windows version text on first read and keeps the number
 * until the next table arrives, and IsWindows2008_Or_Newer is built on it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.BelreTor.Common;
using Melretro.BelreTor.AnalysisEngine.Batches;
using Melretro.BelreTor.AnalysisEngine.Snapshot.SQL;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    /// <summary>
    /// Named-values collector whose query is the ServerProperties batch chosen for the server
    /// version passed to the constructor.
    /// </summary>
    internal class ServerPropertiesCollector : NamedValuesCollectorBase
    {
        #region Fields

        /// <summary>
        /// Parsed form of the latest result table. It is null until AddSnapshot runs, and every
        /// getter below checks for that before reading it.
        /// </summary>
        private ServerProperties _props = null;
        /// <summary>
        /// Snapshot built from the latest table; AddSnapshot replaces it with a new object on every
        /// call rather than reusing it.
        /// </summary>
        private ConfigurationSnapshot _snapshot;
        /// <summary>
        /// Cache for WindowsVersionNum. Null means the current table has not been parsed yet; any
        /// value means the parse, or its fallback of 0, is done.
        /// </summary>
        private float? _windowsVersionNum = null;

        #endregion // member variables

        #region Properties

        public override string GetNonObfuscatedClassName()
        {
            return "ServerPropertiesCollector";
        }

        /// <summary>
        /// True when the parsed version is 6 or more. For example, a parsed 6.1 gives true and a
        /// parsed 5.2 gives false. A missing or unparsable version reads as 0 and so gives false.
        /// </summary>
        public bool IsWindows2008_Or_Newer
        {
            get
            {
                return WindowsVersionNum >= 6;
            }
        }

        public float WindowsVersionNum
        {
            get
            {
                // The parsed version is cached after the first call, including the fallback of 0,
                // until the next snapshot is stored.
                if (null != _windowsVersionNum && _windowsVersionNum.HasValue)
                    return _windowsVersionNum.Value;

                // Storing 0 before parsing means every early return and every failed parse leaves
                // 0 in the cache, so bad text is parsed and logged only once per table.
                _windowsVersionNum = 0;

                // With no table yet, or no version text in it, the result is 0 and no parse is
                // attempted.
                if (null == _props || null == _props.WindowsVersion)
                    return _windowsVersionNum.Value;

                try
                {
                    // Only the first space-separated token is converted, so text such as "6.1
                    // (7601)" yields 6.1 and the rest is ignored.
                    string[] windowsVersion = _props.WindowsVersion.Trim().Split(' ');

                    if (windowsVersion.Count() > 0)
                    {
                        // Convert.ToSingle throws on a token that is not a number, and the catch
                        // below then leaves the 0 stored above.
                        _windowsVersionNum = Convert.ToSingle(windowsVersion[0].Trim());
                    }

                }
                catch (Exception e)
                {
                    // The failure is logged and swallowed, so callers get 0 and cannot tell it
                    // apart from a missing version.
                    ExceptionLogger.Log("WindowsVersionNum Exception: ", e);
                }

                return _windowsVersionNum.Value;
            }
        }

        /// <summary>
        /// Unlike WindowsVersionNum, this returns the raw version text from the table without
        /// parsing it, or an empty string before the first table.
        /// </summary>
        public string WindowsVersion
        {
            get
            {
                if (null == _props)
                    return String.Empty;

                return _props.WindowsVersion;
            }
        }

        public string ProductVersion
        {
            get
            {
                if (null == _props)
                    return String.Empty;

                return _props.ProductVersion;
            }
        }

        public uint ServerProcessID
        {
            get
            {
                if (null == _props)
                    return 0;

                return (uint)_props.ServerProcessID;
            }
        }

        public bool C2AuditMode
        {
            get
            {
                if (null == _props)
                    return false;

                return _props.C2AuditMode;
            }
        }

        /// <summary>
        /// This getter and the numeric and boolean getters around it pass the parsed values
        /// straight through. Their default of 0 or false before the first table cannot be told
        /// apart from a real 0 or false reported by the server.
        /// </summary>
        public ulong IndexCreationMemory
        {
            get
            {
                if (null == _props)
                    return 0;

                return _props.IndexCreationMemory;
            }
        }

        public ulong MaxUserConnections
        {
            get
            {
                if (null == _props)
                    return 0;

                return _props.MaxUserConnections;
            }
        }

        public ulong MaxWorkerThreads
        {
            get
            {
                if (null == _props)
                    return 0;

                return _props.MaxWorkerThreads;
            }
        }

        public uint DefaultFillFactor
        {
            get
            {
                if (null == _props)
                    return 0;

                return _props.DefaultFillFactor;
            }
        }

        public ulong MinutesRunning
        {
            get
            {
                if (null == _props)
                    return 0;

                return _props.MinutesRunning;
            }
        }

        public uint EncryptedConnections
        {
            get
            {
                if (null == _props)
                    return 0;

                return _props.EncryptedConnections;
            }
        }

        public ulong AffinityMask
        {
            get
            {
                if (null == _props)
                    return 0;

                return _props.AffinityMask;
            }
        }

        public ulong PhysicalMemory
        {
            get
            {
                if (null == _props)
                    return 0;

                return _props.PhysicalMemory;
            }
        }

        public ulong MinServerMemory
        {
            get
            {
                if (null == _props)
                    return 0;

                return _props.MinServerMemory;
            }
        }

        public ulong MaxServerMemory
        {
            get
            {
                if (null == _props)
                    return 0;

                return _props.MaxServerMemory;
            }
        }

        public bool LightweightPooling
        {
            get
            {
                if (null == _props)
                    return false;

                return _props.LightweightPooling;
            }
        }

        public bool AWEEnabled
        {
            get
            {
                if (null == _props)
                    return false;

                return _props.AWEEnabled;
            }
        }

        public bool OptimizeForAdHocWorkloads
        {
            get
            {
                if (null == _props)
                    return false;

                return _props.OptimizeForAdHocWorkloads;
            }
        }

        public uint MaxDOP
        {
            get
            {
                if (null == _props)
                    return 0;

                return _props.MaxDOP;
            }
        }

        public uint ParallelismThreshold
        {
            get
            {
                if (null == _props)
                    return 0;

                return _props.ParallelismThreshold;
            }
        }

        public bool NoCountOn
        {
            get
            {
                if (null == _props)
                    return false;

                return _props.NoCountOn;
            }
        }

        public string TempDbRecoveryModel
        {
            get
            {
                if (null == _props)
                    return String.Empty;

                return _props.TempDbRecoveryModel;
            }
        }

        public string SeManageVolumePrivilege
        {
            get
            {
                if (null == _props)
                    return String.Empty;

                return _props.SeManageVolumePrivilege;
            }
        }

        public string SQLServerServiceAccount
        {
            get
            {
                if (null == _props)
                    return String.Empty;

                return _props.SQLServerServiceAccount;
            }
        }

        /// <summary>
        /// Set once from the constructor argument, which is the same version used to pick the
        /// batch. Unlike the other properties, it does not depend on any table.
        /// </summary>
        public ServerVersion ServerVersion { get; private set; }

        public string ServerEdition
        {
            get
            {
                if (null == _props)
                    return String.Empty;

                return _props.Edition;
            }
        }

        #endregion // properties

        #region Constructors

        /// <summary>
        /// The batch text is looked up by name for this server version before the base constructor
        /// runs; interval and max are passed to the base unchanged.
        /// </summary>
        public ServerPropertiesCollector(ServerVersion ver, int interval, int max)
            : base(BatchFinder.GetBatch("ServerProperties", ver), interval, max)
        {

            ServerVersion = ver;
        }

        #endregion // construction

        #region Overrides

        /// <summary>
        /// Each call replaces both the snapshot and the parsed properties, so the getters always
        /// reflect the most recent result; the cached Windows version number is read again from it.
        /// </summary>
        protected override void AddSnapshot(DataTable dt)
        {
            _windowsVersionNum = null;
            // A fresh snapshot on each call means entries already added to Snapshots keep their
            // own table rather than being overwritten.
            _snapshot = new ConfigurationSnapshot(ConnectionInfo);
            _snapshot.ServerProperties = dt;

            // _props is replaced before base.AddSnapshot runs, so anything the base does during
            // that call reads the new values.
            _props = new ServerProperties(dt);
            base.AddSnapshot(dt);
            Snapshots.Add(_snapshot);
        }

        #endregion // overrides
    }
}
