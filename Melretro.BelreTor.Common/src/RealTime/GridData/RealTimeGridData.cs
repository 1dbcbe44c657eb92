using System.Collections.Generic;
using System.Linq;
using Melretro.BelreTor.Common.WMI;

namespace Melretro.BelreTor.Common.RealTime.GridData
{
    /// <summary>
    /// A real-time grid row: one named instance of a WMI class, whose counters (by WMI property
    /// name) take one value per sample, with the sample clock (the 100 ns timestamps of the samples
    /// and the clock's frequency) that the counter classes turn deltas into rates with.
    /// </summary>
    internal abstract class RealTimeGridData
    {
        private Dictionary<string, WmiCounterBase> _counters = new Dictionary<string, WmiCounterBase>();

        /// <summary>
        /// This row's own sample, which a merge adds to the counters of the earlier one.
        /// </summary>
        private IProvideGridData _props;

        protected RealTimeGridData()
        {
            _counters.Add("Timestamp_Sys100NS", new WmiCounterUint64());
            _counters.Add("Frequency_Sys100NS", new WmiCounterUint64());
        }

        public string Name { get; private set; }

        public WmiCounterUint64 Timestamp_Sys100NS { get { return GetCounter<WmiCounterUint64>("Timestamp_Sys100NS"); } }
        public WmiCounterUint64 Frequency_Sys100NS { get { return GetCounter<WmiCounterUint64>("Frequency_Sys100NS"); } }

        public ulong GetFrequency_Sys100NS()
        {
            return Frequency_Sys100NS.Current;
        }

        public abstract string GetWmiClassName();

        public abstract bool MultipleSamplesNeeded();

        /// <summary>
        /// Name, then the property of every counter.
        /// </summary>
        public string[] GetPropNames()
        {
            return new[] { "Name" }.Concat(_counters.Keys).ToArray();
        }

        protected void AddCounter(string propName, WmiCounterBase counter)
        {
            _counters.Add(propName, counter);
        }

        protected T GetCounter<T>(string propName) where T : WmiCounterBase
        {
            return (T)_counters[propName];
        }

        public void SetProps(IProvideGridData props)
        {
            _props = props;
            Name = props.GetString("Name");
            foreach (KeyValuePair<string, WmiCounterBase> counter in _counters)
            {
                counter.Value.UpdateValue(props.GetString(counter.Key));
            }
        }

        /// <summary>
        /// Takes over the counters of the earlier row of the same instance and adds this row's
        /// sample to them, so that the rates run from the earlier sample to this one.
        /// </summary>
        public void Merge(RealTimeGridData earlier)
        {
            _counters = earlier._counters;
            SetProps(_props);
        }

        /// <summary>
        /// Rows of the same class are the same instance when their names are.
        /// </summary>
        public override bool Equals(object obj)
        {
            RealTimeGridData other = obj as RealTimeGridData;
            return other != null && other.GetType() == GetType() && other.Name == Name;
        }

        public override int GetHashCode()
        {
            return Name == null ? 0 : Name.GetHashCode();
        }
    }
}
