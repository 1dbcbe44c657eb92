using System;

namespace Melretro.BelreTor.Common.Values
{
    /// <summary>
    /// What a snapshot collection learnt of the server and its machine; a new collection starts
    /// from the values of the one before.
    /// </summary>
    [Serializable]
    public class SnapshotValues
    {
        public SnapshotValues(SnapshotValues previous)
        {
            if (previous != null)
            {
                SQLVersionString = previous.SQLVersionString;
                ActiveNetworkCards = previous.ActiveNetworkCards;
                TotalNetworkBandwidth = previous.TotalNetworkBandwidth;
                AllowedProcessorCount = previous.AllowedProcessorCount;
                TotalMaxClockSpeed = previous.TotalMaxClockSpeed;
                TotalNumberOfLogicalProcessors = previous.TotalNumberOfLogicalProcessors;
                TotalPhysicalMemory = previous.TotalPhysicalMemory;
                MaxServerMemory = previous.MaxServerMemory;
                WindowsVersion = previous.WindowsVersion;
                ProductVersion = previous.ProductVersion;
                RDSDBInstanceClass = previous.RDSDBInstanceClass;
            }
        }

        public string SQLVersionString { get; set; }

        public int ActiveNetworkCards { get; set; }

        /// <summary>
        /// Bits per second.
        /// </summary>
        public ulong TotalNetworkBandwidth { get; set; }

        public int AllowedProcessorCount { get; set; }

        /// <summary>
        /// MHz, summed over the processors.
        /// </summary>
        public uint TotalMaxClockSpeed { get; set; }

        public uint TotalNumberOfLogicalProcessors { get; set; }

        /// <summary>
        /// Bytes.
        /// </summary>
        public ulong TotalPhysicalMemory { get; set; }

        /// <summary>
        /// MB, as configured.
        /// </summary>
        public ulong MaxServerMemory { get; set; }

        public string WindowsVersion { get; set; }

        public string ProductVersion { get; set; }

        public string RDSDBInstanceClass { get; set; }
    }
}
