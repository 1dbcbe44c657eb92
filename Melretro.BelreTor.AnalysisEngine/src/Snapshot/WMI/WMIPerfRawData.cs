using System;
using System.Collections.Generic;
using System.Linq;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.WMI
{
    /// <summary>
    /// One sample of a raw performance counter class: the instance name and the sample's clock
    /// (100 ns ticks and their frequency).
    /// </summary>
    internal abstract class WMIPerfRawData
    {
        protected WMIPerfRawData(WMIObjectProperties props)
        {
            Name = props.GetString("Name");
            Timestamp_Sys100NS = props.GetUInt64("Timestamp_Sys100NS");
            Frequency_Sys100NS = props.GetUInt64("Frequency_Sys100NS");
        }

        public string Name { get; private set; }

        public ulong Timestamp_Sys100NS { get; private set; }

        public ulong Frequency_Sys100NS { get; private set; }

        /// <summary>
        /// The clock properties every raw class is read with, before its own.
        /// </summary>
        protected static string[] GetPropNames(params string[] counters)
        {
            return new[] { "Name", "Timestamp_Sys100NS", "Frequency_Sys100NS" }.Concat(counters).ToArray();
        }
    }

    /// <summary>
    /// The samples of one instance in collection order; counters are turned into values between
    /// the first and the newest sample, and are 0 until there are two.
    /// </summary>
    internal class WMIPerfRawDataSnapshots<T> : List<T> where T : WMIPerfRawData
    {
        public string Name
        {
            get { return Count > 0 ? this[0].Name : string.Empty; }
        }

        private double Ticks
        {
            get { return Count > 1 ? (double)this[Count - 1].Timestamp_Sys100NS - this[0].Timestamp_Sys100NS : 0; }
        }

        /// <summary>
        /// Time passed between the first and the newest sample, so counters can be turned into values.
        /// </summary>
        public bool HasInterval
        {
            get { return Ticks > 0; }
        }

        private double Delta(Func<T, ulong> counter)
        {
            return (double)counter(this[Count - 1]) - counter(this[0]);
        }

        /// <summary>
        /// A count per second: 300 counted over 3 seconds gives 100.
        /// </summary>
        public double Rate(Func<T, ulong> counter)
        {
            double frequency = Count > 0 && this[0].Frequency_Sys100NS > 0 ? this[0].Frequency_Sys100NS : 10000000d;
            return Ticks > 0 ? Delta(counter) / (Ticks / frequency) : 0;
        }

        /// <summary>
        /// A 100 ns timer as the share of the time between the samples: 0.25 when it counted a
        /// quarter of it. A queue-length counter gives the average queue length the same way.
        /// </summary>
        public double Fraction(Func<T, ulong> counter)
        {
            return Ticks > 0 ? Delta(counter) / Ticks : 0;
        }
    }
}
