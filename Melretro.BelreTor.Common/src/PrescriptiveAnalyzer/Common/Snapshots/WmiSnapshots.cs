using System.Data;

namespace Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots
{
    /// <summary>
    /// WMI: the machine's BIOS.
    /// </summary>
    public class WMIBiosSnapshot : Snapshot
    {
        public WMIBiosSnapshot(string serverName) : base(serverName) { }

        public DataTable WMIBios { get; } = Table("Version", "SerialNumber");
    }

    /// <summary>
    /// WMI: the machine's domain role.
    /// </summary>
    public class WmiComputerSystemSnapshot : Snapshot
    {
        public WmiComputerSystemSnapshot(string serverName) : base(serverName) { }

        public DataTable WmiComputerSystem { get; set; }
    }

    /// <summary>
    /// WMI: the encryption of the machine's volumes.
    /// </summary>
    public class WmiEncryptableVolumeSnapshot : Snapshot
    {
        public WmiEncryptableVolumeSnapshot(string serverName) : base(serverName) { }

        public DataTable WmiEncryptableVolume { get; } = Table("DriveLetter", "ProtectionStatus");
    }

    /// <summary>
    /// WMI: the machine's network cards.
    /// </summary>
    public class WmiNetworkInterfaceSnapshot : Snapshot
    {
        public WmiNetworkInterfaceSnapshot(string serverName) : base(serverName) { }

        public DataTable WmiNetworkInterface { get; } = Table("Name", "CurrentBandwidth");
    }

    /// <summary>
    /// WMI: the network redirector counters.
    /// </summary>
    public class WmiNetworkRedirectorSnapshot : Snapshot
    {
        public WmiNetworkRedirectorSnapshot(string serverName) : base(serverName) { }

        public DataTable WmiNetworkRedirector { get; set; }
    }

    /// <summary>
    /// WMI: the machine's page files.
    /// </summary>
    public class WmiPageFileSnapshot : Snapshot
    {
        public WmiPageFileSnapshot(string serverName) : base(serverName) { }

        public DataTable WmiPageFile { get; } = Table("Name");
    }

    /// <summary>
    /// WMI: the logical disk counters.
    /// </summary>
    public class WmiPerfDiskLogicalDiskSnapshot : Snapshot
    {
        public WmiPerfDiskLogicalDiskSnapshot(string serverName) : base(serverName) { }

        public DataTable WmiPerfDiskLogicalDisk { get; } = Table("Name", "AvgDiskQueueLength", "Timestamp_Sys100NS");
    }

    /// <summary>
    /// WMI: the physical disk counters.
    /// </summary>
    public class WmiPerfDiskPhysicalDiskSnapshot : Snapshot
    {
        public WmiPerfDiskPhysicalDiskSnapshot(string serverName) : base(serverName) { }

        public DataTable WmiPerfDiskPhysicalDisk { get; } = Table("Name", "Frequency_Sys100NS", "DiskTransfersPerSec", "Timestamp_Sys100NS");
    }

    /// <summary>
    /// WMI: the memory counters.
    /// </summary>
    public class WmiPerfOSMemorySnapshot : Snapshot
    {
        public WmiPerfOSMemorySnapshot(string serverName) : base(serverName) { }

        public DataTable WmiPerfOSMemory { get; set; }
    }

    /// <summary>
    /// WMI: the processor counters.
    /// </summary>
    public class WmiPerfOSProcessorSnapshot : Snapshot
    {
        public WmiPerfOSProcessorSnapshot(string serverName) : base(serverName) { }

        public DataTable WmiPerfOSProcessor { get; } = Table("Name", "Frequency_Sys100NS", "InterruptsPerSec", "PercentInterruptTime", "PercentPrivilegedTime", "PercentProcessorTime", "Timestamp_Sys100NS");
    }

    /// <summary>
    /// WMI: the system counters (processor queue, context switches).
    /// </summary>
    public class WmiPerfOSSystemSnapshot : Snapshot
    {
        public WmiPerfOSSystemSnapshot(string serverName) : base(serverName) { }

        public DataTable WmiPerfOSSystem { get; set; }
    }

    /// <summary>
    /// WMI: the machine's memory modules.
    /// </summary>
    public class WmiPhysicalMemorySnapshot : Snapshot
    {
        public WmiPhysicalMemorySnapshot(string serverName) : base(serverName) { }

        public DataTable WmiPhysicalMemory { get; } = Table("Capacity", "Caption");
    }

    /// <summary>
    /// WMI: the machine's processors.
    /// </summary>
    public class WmiProcessorSnapshot : Snapshot
    {
        public WmiProcessorSnapshot(string serverName) : base(serverName) { }

        public DataTable WmiProcessor { get; } = Table("Name", "MaxClockSpeed", "NumberOfLogicalProcessors");
    }

    /// <summary>
    /// WMI: the machine's processes.
    /// </summary>
    public class WmiProcessSnapshot : Snapshot
    {
        public WmiProcessSnapshot(string serverName) : base(serverName) { }

        public DataTable WmiProcess { get; } = Table("Name", "CommandLine", "Priority", "ProcessId", "WorkingSetSize", "ThreadCount");
    }

    /// <summary>
    /// WMI: the machine's services.
    /// </summary>
    public class WmiServiceSnapshot : Snapshot
    {
        public WmiServiceSnapshot(string serverName) : base(serverName) { }

        public DataTable WmiService { get; } = Table("Name", "ProcessId", "State");
    }

    /// <summary>
    /// WMI: the TCP counters.
    /// </summary>
    public class WmiTCPSnapshot : Snapshot
    {
        public WmiTCPSnapshot(string serverName) : base(serverName) { }

        public DataTable WmiTCP { get; set; }
    }

    /// <summary>
    /// WMI: the TCP over IPv4 counters.
    /// </summary>
    public class WmiTCPv4Snapshot : Snapshot
    {
        public WmiTCPv4Snapshot(string serverName) : base(serverName) { }

        public DataTable WmiTCP { get; set; }
    }

    /// <summary>
    /// WMI: the TCP over IPv6 counters.
    /// </summary>
    public class WmiTCPv6Snapshot : Snapshot
    {
        public WmiTCPv6Snapshot(string serverName) : base(serverName) { }

        public DataTable WmiTCP { get; set; }
    }

    /// <summary>
    /// WMI: the machine's volumes.
    /// </summary>
    public class WmiVolumeSnapshot : Snapshot
    {
        public WmiVolumeSnapshot(string serverName) : base(serverName) { }

        public DataTable WmiVolume { get; } = Table("Name", "BlockSize", "FileSystem");
    }
}
