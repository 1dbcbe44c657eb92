/*
 * Reads the Win32_BIOS WMI class and uses the first returned object to report whether the machine
 * is a VMware, Hyper-V or Xen virtual machine. AddSnapshot parses that object into a WMIBios, logs
 * it, and appends one row with the version and serial number to a snapshot created once in the
 * constructor. All detection properties read false until a non-empty result arrives.
 */
using System;
using System.Data;
using System.Collections.Generic;


using Melretro.BelreTor.AnalysisEngine.Snapshot.WMI;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    internal class WMIBiosCollector : EnumWMICollectorBase
    {
        #region Properties

        public bool IsVMWare
        {
            get
            {
                return null != _bios && _bios.IsVMWare;
            }
        }

        public bool IsHyperV
        {
            get
            {
                return null != _bios && _bios.IsHyperV;
            }
        }

        public bool IsXen
        {
            get
            {
                return null != _bios && _bios.IsXen;
            }
        }

        /// <summary>
        /// True if any of the three checks matches. An unrecognised hypervisor, or no BIOS data
        /// yet, gives false.
        /// </summary>
        public bool IsVirtualMachine
        {
            get
            {
                return IsVMWare || IsHyperV || IsXen;
            }
        }

        #endregion

        #region Private Variables

        WMIBios _bios = null;
        WMIBiosSnapshot _snapshot;

        #endregion

        public WMIBiosCollector(ServerVersion ver, int interval, int max)
            : base(ver, "Win32_BIOS", WMIBios.GetPropNames(), interval, max)
        {
            _snapshot = new WMIBiosSnapshot(ServerName);
        }
        public override string GetNonObfuscatedClassName()
        {
            return "WMIBiosCollector";
        }

        #region WMI Protected Methods
        protected override void AddSnapshot(List<WMIObjectProperties> wmiObjects)
        {
            // An empty result leaves the previous _bios and snapshot untouched and skips the base
            // call.
            if (wmiObjects.Count <= 0)
                return;

            _bios = new WMIBios(wmiObjects[0]);
            LogInfo(_bios.ToString());
            DataRow row = _snapshot.WMIBios.NewRow();
            // The row is added before its fields are set, and the shared snapshot table gains one
            // row on each non-empty call.
            _snapshot.WMIBios.Rows.Add(row);
            row["Version"] = _bios.Version;
            row["SerialNumber"] = _bios.SerialNumber;
            Snapshots.Add(_snapshot);
            base.AddSnapshot(wmiObjects);
            return;
        }
        #endregion WMI Protected Methods
    }
}
