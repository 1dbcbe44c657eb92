using System.Collections.Generic;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.WMI
{
    /// <summary>
    /// A volume BitLocker can encrypt (Win32_EncryptableVolume).
    /// </summary>
    internal class WMIEncryptableVolume
    {
        public WMIEncryptableVolume(WMIObjectProperties props)
        {
            DriveLetter = props.GetString("DriveLetter");
            ProtectionStatus = props.GetUInt32("ProtectionStatus");
        }

        /// <summary>
        /// E.g. "C:".
        /// </summary>
        public string DriveLetter { get; private set; }

        /// <summary>
        /// 0 unprotected, 1 protected (encrypted), 2 unknown.
        /// </summary>
        public uint ProtectionStatus { get; private set; }

        internal static string[] GetPropNames()
        {
            return new[] { "DriveLetter", "ProtectionStatus" };
        }
    }

    internal class WMIEncryptableVolumeSnapshots : List<WMIEncryptableVolume> { }
}
