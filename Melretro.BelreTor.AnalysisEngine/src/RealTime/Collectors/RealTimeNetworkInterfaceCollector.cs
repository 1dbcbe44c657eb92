/*
 * Collects WMI instances of the class that RealTimeNetworkInterface names, leaving to the template
 * the querying, dropping of the _Total row and merging of samples.
 */
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.BelreTor.Common.RealTime.GridData;

namespace Melretro.BelreTor.AnalysisEngine.RealTime.Collectors
{
    /// <summary>
    /// Concrete collector.
    /// </summary>
    internal class RealTimeNetworkInterfaceCollector :
    RealTimeEnumWmiCollectorTemplate<RealTimeNetworkInterface>
    {
        /// <summary>
        /// The base takes the WMI class and property names from RealTimeNetworkInterface, with
        /// interval and max both zero.
        /// </summary>
        public RealTimeNetworkInterfaceCollector(ServerVersion ver)
            : base(ver) {
        }
    }
}
