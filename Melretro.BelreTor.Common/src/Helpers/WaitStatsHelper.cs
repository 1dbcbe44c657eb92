using System.Collections.Generic;

namespace Melretro.BelreTor.Common.Helpers
{
    internal static partial class WaitStatsHelper
    {
        /// <summary>
        /// Shared by all callers of this static class; only one list exists per process.
        /// </summary>
        private static List<WaitTypeInfo> _waitInfo; 

        /// <summary>
        /// What is known of a wait type (its category and description), or null for a type the
        /// list does not hold.
        /// </summary>
        public static WaitTypeInfo GetWaitTypeInfo(string waitType)
        {
            int index = _waitInfo.BinarySearch(new WaitTypeInfo { WaitType = waitType });
            return index >= 0 ? _waitInfo[index] : null;
        }
    }
}
