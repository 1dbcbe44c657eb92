using System.Data;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.WMI
{
    /// <summary>
    /// The server's machine (Win32_ComputerSystem) and its role in the domain.
    /// </summary>
    internal class WMIComputerSystem
    {
        public WMIComputerSystem(DataTable dt)
        {
            DomainRole = new WMIObjectProperties(dt).GetUInt32("DomainRole");
        }

        /// <summary>
        /// 0 standalone workstation, 1 member workstation, 2 standalone server, 3 member server,
        /// 4 backup domain controller, 5 primary domain controller.
        /// </summary>
        public uint DomainRole { get; private set; }

        public bool IsBackupDomainController
        {
            get { return DomainRole == 4; }
        }

        public bool IsPrimaryDomainController
        {
            get { return DomainRole == 5; }
        }

        internal static string[] GetPropNames()
        {
            return new[] { "Name", "DomainRole" };
        }
    }
}
