using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors;
using Melretro.BelreTor.AnalysisEngine.Snapshot.WMI;
using Melretro.BelreTor.Common.RealTime.GridData;
using System.Threading;

namespace Melretro.BelreTor.AnalysisEngine.RealTime.Collectors
{
    /// <summary>
    /// Template class. 
    /// Used to create concrete collectors inheriting the standard methods and fields.
    /// See implementations for concrete usages.
    /// </summary>
    /// <typeparam name="TGridDataClass">GridData class used to verify and transfer collected data. </typeparam>
    internal class RealTimeEnumWmiCollectorTemplate<TGridDataClass> :
    EnumWMICollectorBase
    where TGridDataClass : RealTimeGridData, new() {


        List<TGridDataClass> _data;
        /// <summary>
        /// One shared instance per closed generic type. The constructor uses it to supply the WMI
        /// class name and property names before any instance exists.
        /// </summary>
        static TGridDataClass _tGridDataClass = new TGridDataClass();


        /// <summary>
        /// The sampled data.
        /// Merges samples onto one collection if necessary.
        /// </summary>
        public IEnumerable<TGridDataClass> Data { get { return _data; } }


        /// <summary>
        /// Constructor used to create concrete collectors.
        /// Grid Data class provides the information necessary to run correctly.
        /// </summary>
        /// <param name="ver"></param>
        public RealTimeEnumWmiCollectorTemplate(ServerVersion ver)
            : base(
            ver,
            _tGridDataClass.GetWmiClassName(),
            _tGridDataClass.GetPropNames(),
            0,  0) {
        }



        /// <summary>
        /// Concrete implementations of this template class with distinct type parameters,
        ///     MUST override this properly.
        /// </summary>
        /// <returns></returns>
        public override string GetNonObfuscatedClassName() {
            // Includes the WMI class name, so different type arguments give distinct names.
            return "RealTimeEnumWmiCollectorTemplate<"+
                _tGridDataClass.GetWmiClassName()+">";
        }


        /// <summary>
        /// Perform sampling on the collection.
        /// Sleeps one sec between sampling if necessary.
        /// </summary>
        /// <param name="state"></param>
        public void Sample(CollectorState state) {
            Run(state);
            // The second run one second later is merged with the first through AddSnapshot.
            if (_tGridDataClass.MultipleSamplesNeeded()) {
                Thread.Sleep(1000);
                Run(state);
            }
        }



        protected override void AddSnapshot(List<WMIObjectProperties> wmiObjects) {
            List<TGridDataClass> recentData = new List<TGridDataClass>(wmiObjects.Count);
            TGridDataClass tData;
            // Instances named "_Total" are excluded. The comparison is case-sensitive.
            foreach (WMIObjectProperties wmiObject in wmiObjects) {
                
				// All Counter is not required
				if (string.Compare("_Total", wmiObject.GetString("Name")) != 0)
				{
					tData = new TGridDataClass();
					tData.SetProps(wmiObject);
					recentData.Add(tData);
				}

            }

            base.AddSnapshot(wmiObjects);
            // Data stays null until the first snapshot. Merging continues across all later runs,
            // not only within one Sample call.
            _data = MergeResults(_data, recentData);
        }

        
        /// <summary>
        ///  Merge the 2 datas. 
        ///  Tries to utilize the 'Merge' method of 'RealTimeGridData', if necessary.
        /// </summary>
        /// <param name="d1"> The first grid data </param>
        /// <param name="d2"> The second grid data </param>
        /// <returns></returns>
        private List<TGridDataClass> MergeResults(List<TGridDataClass> d1, List<TGridDataClass> d2) {

            // With no earlier data, the new sample is returned unchanged.
            if (d1 == null) {
                return d2;
            }

            if (d2 == null) {
                return d1;
            } 

            // New list with capacity = size of the first list.
            List<TGridDataClass> mergedRes = new List<TGridDataClass>(d1.Count);

            int indexOfD1InD2;
            // for each pair of data that has the same instance name (ObjectName):
            //  join them onto the grid data of the second list
            //  add the grid data of the second list to the new list 
            foreach(TGridDataClass gridData in d1) {
                // Matching relies on the grid data's Equals. If d2 holds duplicates, only the
                // first one is matched.
                indexOfD1InD2 = d2.IndexOf(gridData);   // It is assumed that the grid data implements equals(), Hashcode
                
                if (indexOfD1InD2 >= 0) {
                    d2[indexOfD1InD2].Merge(gridData); // In case the data needs to be accumulated, hence not just overwrite the second one, 
                                                       // override the Merge method.
                    mergedRes.Add(d2[indexOfD1InD2]);
                }
            }
            // Instances new in the second list are kept as they are.
            mergedRes.AddRange(d2.Where(gridData => !mergedRes.Contains(gridData)));

            return mergedRes;
        }

    }
}
