using System.Collections.Generic;

namespace Melretro.BelreTor.Common.Helpers
{
    internal static partial class WaitStatsHelper
    {
        /// <summary>
        /// Shared by all callers of this static class; only one list exists per process.
        /// </summary>
        private static List<WaitTypeInfo> _waitInfo; 
    }
}
