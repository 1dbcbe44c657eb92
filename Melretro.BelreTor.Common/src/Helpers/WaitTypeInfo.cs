using System;

namespace Melretro.BelreTor.Common.Helpers
{
    /// <summary>
    /// One SQL Server wait type with its category; ordered by wait type name.
    /// </summary>
    internal class WaitTypeInfo : IComparable<WaitTypeInfo>
    {
        public string WaitType { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }
        public string HelpLink { get; set; }

        public int CompareTo(WaitTypeInfo other)
        {
            return string.CompareOrdinal(WaitType, other.WaitType);
        }
    }
}
