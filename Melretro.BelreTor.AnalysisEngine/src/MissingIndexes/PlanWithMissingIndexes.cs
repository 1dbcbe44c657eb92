#region

using System;
using System.Collections.Generic;
using System.Threading;
using Melretro.BelreTor.Common.ShowPlan;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.WorkLoad.Stats;

#endregion

namespace Melretro.BelreTor.AnalysisEngine.MissingIndexes
{
    /// <summary>
    /// Represents a query plan together with the missing indexes found in it
    /// </summary>
    internal class PlanWithMissingIndexes

    {
        /// <summary>
        /// Creates a unique ID for each PlanWithMissingIndexes object
        /// </summary>

        private static int _staticCount;

        private readonly List<MissingIndexGroupType> _missingIndexes;
        private readonly TraceEventStats _stats;

        /// <summary>
        /// Unique ID for this object
        /// </summary>

        private readonly int _id;

        public int ID
        {
            get { return _id; }
        }


        public TraceEventStats Stats
        {
            get { return _stats; }
        }

        public List<MissingIndexGroupType> MissingIndexes
        {
            get { return _missingIndexes; }
        }

        private PlanWithMissingIndexes()
        {
            // this should never be called
        }

        /// <summary>
        /// Constructor
        /// Create a plan model object with the specified parameters.
        /// </summary>
        internal PlanWithMissingIndexes(TraceEventStats stats, List<MissingIndexGroupType> missingIndexes)
        {
            // Interlocked keeps ids distinct when plans are built on several threads at once; the
            // first id is 1, and after int.MaxValue plans the value wraps to negative.
            _id = Interlocked.Increment(ref _staticCount);

            _stats = stats;
            // The list is kept by reference, so caller changes show through MissingIndexes.
            _missingIndexes = missingIndexes;
        }


        /// <summary>
        /// The ID number can be used as an efficient hash index
        /// </summary>
        public override int GetHashCode()
        {
            // Returning the id keeps the hash consistent with Equals.
            return _id;
        }

        /// <summary>
        /// Determine if this object is equal to a specified object.
        /// </summary>
        /// <param name="obj"> Specify to compare this object against. </param>
        /// <returns> True if the two objects are equal, else false. </returns>
        public override bool Equals(Object obj)
        {
            PlanWithMissingIndexes m = obj as PlanWithMissingIndexes;
            if (m == null)
                return false;
            // Equality rests on the id alone, so two plans with the same stats and index list
            // still differ.
            if (_id.Equals(m.ID))
            {
                return true;
            }
            return false;
        }
    }
}
