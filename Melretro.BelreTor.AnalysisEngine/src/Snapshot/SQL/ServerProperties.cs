/*
 * Turns the single-row result of the server properties query into typed, read-only values. The
 * constructor reads each column once, by name, from the first row and sets the matching property,
 * and the private setters keep the values fixed afterwards. An empty result sets nothing, so every
 * property keeps its default: null strings, zero numbers and false flags.
 */
using System.Data;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.SQL
{
    /// <summary>
    /// The server's properties and settings: the one row of the ServerProperties batch.
    /// Memory is in bytes (PhysicalMemory) or MB as configured (Min/MaxServerMemory).
    /// </summary>
    internal class ServerProperties
    {
        /// <summary>
        /// dt must not be null, since its Rows are read before anything else; only the first row is
        /// used, and any further rows are ignored.
        /// </summary>
        public ServerProperties(DataTable dt)
        {
            if (dt.Rows.Count == 0)
            {
                // Returning here avoids reading Rows[0], which an empty table does not have, and
                // leaves all properties at their defaults.
                return;
            }
            DataRow row = dt.Rows[0];
            WindowsVersion = row.ToString("WindowsVersion");
            ProductVersion = row.ToString("ProductVersion");
            Edition = row.ToString("Edition");
            ServerProcessID = row.ToInt32("ServerProcessID");
            C2AuditMode = row.ToBoolean("C2AuditMode");
            IndexCreationMemory = row.ToUInt64("IndexCreationMemory");
            MaxUserConnections = row.ToUInt64("MaxUserConnections");
            MaxWorkerThreads = row.ToUInt64("MaxWorkerThreads");
            // The column is read as Int32 and then cast to uint, so the value is taken to be
            // non-negative, as a fill factor percentage from 0 to 100 is.
            DefaultFillFactor = (uint)row.ToInt32("DefaultFillFactor");
            MinutesRunning = row.ToUInt64("MinutesRunning");
            // This uses the same Int32-to-uint cast as DefaultFillFactor, and MaxDOP and
            // ParallelismThreshold below do the same.
            EncryptedConnections = (uint)row.ToInt32("EncryptedConnections");
            AffinityMask = row.ToUInt64("AffinityMask");
            // PhysicalMemory is in bytes while the Min and Max server memory values that follow
            // are in MB, so compare them only after converting: 17179869184 bytes / (1024 * 1024)
            // = 16384 MB.
            PhysicalMemory = row.ToUInt64("PhysicalMemory");
            MinServerMemory = row.ToUInt64("MinServerMemory");
            MaxServerMemory = row.ToUInt64("MaxServerMemory");
            LightweightPooling = row.ToBoolean("LightweightPooling");
            AWEEnabled = row.ToBoolean("AWEEnabled");
            OptimizeForAdHocWorkloads = row.ToBoolean("OptimizeForAdHocWorkloads");
            MaxDOP = (uint)row.ToInt32("MaxDOP");
            ParallelismThreshold = (uint)row.ToInt32("ParallelismThreshold");
            NoCountOn = row.ToBoolean("NoCountOn");
            TempDbRecoveryModel = row.ToString("TempDbRecoveryModel");
            SeManageVolumePrivilege = row.ToString("SeManageVolumePrivilege");
            SQLServerServiceAccount = row.ToString("SQLServerServiceAccount");
        }

        public string WindowsVersion { get; private set; }
        public string ProductVersion { get; private set; }
        public string Edition { get; private set; }
        public int ServerProcessID { get; private set; }
        public bool C2AuditMode { get; private set; }
        public ulong IndexCreationMemory { get; private set; }
        public ulong MaxUserConnections { get; private set; }
        public ulong MaxWorkerThreads { get; private set; }
        public uint DefaultFillFactor { get; private set; }
        public ulong MinutesRunning { get; private set; }
        public uint EncryptedConnections { get; private set; }
        public ulong AffinityMask { get; private set; }
        public ulong PhysicalMemory { get; private set; }
        public ulong MinServerMemory { get; private set; }
        public ulong MaxServerMemory { get; private set; }
        public bool LightweightPooling { get; private set; }
        public bool AWEEnabled { get; private set; }
        public bool OptimizeForAdHocWorkloads { get; private set; }
        public uint MaxDOP { get; private set; }
        public uint ParallelismThreshold { get; private set; }
        public bool NoCountOn { get; private set; }
        /// <summary>
        /// This is kept as the text the query returns; nothing here checks it against known
        /// recovery model names.
        /// </summary>
        public string TempDbRecoveryModel { get; private set; }

        /// <summary>
        /// Whether instant file initialization is on (Y or N), as the service reports it.
        /// </summary>
        public string SeManageVolumePrivilege { get; private set; }
        /// <summary>
        /// Like the other string properties, this is null when the table had no rows.
        /// </summary>
        public string SQLServerServiceAccount { get; private set; }
    }
}
