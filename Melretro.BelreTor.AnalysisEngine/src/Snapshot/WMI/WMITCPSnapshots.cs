/*
 * Holds WMITCP samples in the order they were added and reports how much each TCP segment counter
 * grew between the first and the last sample.
 */
#region

using System.Collections.Generic;

#endregion

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.WMI
{
    internal class WMITCPSnapshots : List<WMITCP>
    {
        #region Public properties

        public uint SegmentsPersec
        {
            get
            {
                // If the first sample reads 100 and the last reads 250, this gives 150; with zero
                // or one sample there is no interval, so it gives 0.
                return Count > 1 ? Last().SegmentsPersec - this[0].SegmentsPersec : 0;
            }
        }

        public uint SegmentsRetransmittedPerSec
        {
            get
            {
                return Count > 1
                           ? Last().SegmentsRetransmittedPerSec - this[0].SegmentsRetransmittedPerSec
                           : 0;
            }
        }

        #endregion

        private WMITCP Last()
        {
            return this[Count - 1];
        }
    }
}
