/*
 * Reads the machine's BIOS manufacturer, version and serial number from one WMI object's
 * properties, and tells from them whether the machine runs under VMware, Hyper-V or Xen.
 */
using System;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.WMI
{
    /// <summary>
    /// The machine's BIOS (Win32_BIOS), which names the hypervisor of a virtual machine.
    /// </summary>
    internal class WMIBios
    {
        /// <summary>
        /// Each value comes through GetString, so a property that was not read is empty rather than
        /// null, and the checks below never see null.
        /// </summary>
        public WMIBios(WMIObjectProperties props)
        {
            Manufacturer = props.GetString("Manufacturer");
            Version = props.GetString("Version");
            SerialNumber = props.GetString("SerialNumber");
        }

        public string Manufacturer { get; private set; }

        public string Version { get; private set; }

        public string SerialNumber { get; private set; }

        public bool IsVMWare
        {
            // A case-insensitive prefix match on the serial number; an empty serial gives false.
            get { return SerialNumber.StartsWith("VMware", StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// Hyper-V's BIOS version reads "VRTUAL - ...".
        /// </summary>
        public bool IsHyperV
        {
            get { return Version.StartsWith("VRTUAL", StringComparison.OrdinalIgnoreCase); }
        }

        public bool IsXen
        {
            // Unlike the other two checks, Xen may appear anywhere in the manufacturer or in the
            // version, not only at the start.
            get { return Manufacturer.IndexOf("Xen", StringComparison.OrdinalIgnoreCase) >= 0 || Version.IndexOf("Xen", StringComparison.OrdinalIgnoreCase) >= 0; }
        }

        internal static string[] GetPropNames()
        {
            // The same three names the constructor reads.
            return new[] { "Manufacturer", "Version", "SerialNumber" };
        }

        public override string ToString()
        {
            return string.Format("BIOS {0} {1} serial {2}", Manufacturer, Version, SerialNumber);
        }
    }
}
