using System;
using System.Collections.Generic;
using System.Data;
using Melretro.BelreTor.Common.RealTime.GridData;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.WMI
{
    /// <summary>
    /// The properties read of one WMI object, by name (without case), as text; real-time grid rows
    /// read them through IProvideGridData.
    /// </summary>
    internal class WMIObjectProperties : IProvideGridData
    {
        private readonly Dictionary<string, string> _props = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public WMIObjectProperties() { }

        /// <summary>
        /// From the Name/Value rows of a named-values result.
        /// </summary>
        public WMIObjectProperties(DataTable dt)
        {
            foreach (DataRow row in dt.Rows)
            {
                AddProp(Convert.ToString(row["Name"]), Convert.ToString(row["Value"]));
            }
        }

        /// <summary>
        /// A property read again replaces the earlier value.
        /// </summary>
        public void AddProp(string name, string value)
        {
            _props[name] = value;
        }

        /// <summary>
        /// Empty when the property was not read.
        /// </summary>
        public string GetString(string name)
        {
            string value;
            return _props.TryGetValue(name, out value) && value != null ? value : string.Empty;
        }

        /// <summary>
        /// 0 when the property was not read or is not a number.
        /// </summary>
        public ulong GetUInt64(string name)
        {
            ulong value;
            return ulong.TryParse(GetString(name).Trim(), out value) ? value : 0;
        }

        public uint GetUInt32(string name)
        {
            return (uint)Math.Min(GetUInt64(name), uint.MaxValue);
        }

        /// <summary>
        /// 0 when the property was not read or is not a number.
        /// </summary>
        public long GetInt64(string name)
        {
            long value;
            return long.TryParse(GetString(name).Trim(), out value) ? value : 0;
        }

        public int GetInt32(string name)
        {
            return (int)Math.Max(Math.Min(GetInt64(name), int.MaxValue), int.MinValue);
        }

        /// <summary>
        /// True for "True" (any case) or a number other than 0.
        /// </summary>
        public bool GetBool(string name)
        {
            string value = GetString(name).Trim();
            return string.Equals(value, "True", StringComparison.OrdinalIgnoreCase) || GetUInt64(name) != 0;
        }
    }
}
