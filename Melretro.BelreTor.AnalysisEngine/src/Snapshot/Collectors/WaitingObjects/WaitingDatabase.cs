/*
 * Aggregates waiting resources for one database as a two-level map, from file number to page
 * number to a WaitingResource that carries a running count. Count counts every resource added,
 * including those dropped by the size limits. Merging another WaitingDatabase copies its page
 * entries in and sets Count to the sum of both totals. GetSortedWaitingResources flattens the map
 * with the most-waited pages first.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Collections.Generic;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors.WaitingObjects
{
    internal class WaitingDatabase
    {
        #region private classes

        // 8KB Page
        private class PagesToResource : Dictionary<ulong, WaitingResource> { }

        // File in a database.
        private class FilesToPages : Dictionary<uint, PagesToResource> { }

        #endregion // private classes

        #region private variables

        /// <summary>
        /// Created on the first Add, so a database with nothing added gets null from
        /// GetSortedWaitingResources.
        /// </summary>
        private FilesToPages _resources = null;

        #endregion // private variables

        #region Properties

        public uint ID { get; private set; }

        public int Count { get; private set; }

        #endregion // properties

        #region Constructors

        public WaitingDatabase(uint id)
        {
            ID = id;
        }

        public WaitingDatabase(WaitingDatabase wd)
        {
            ID = wd.ID;
            Add(wd);
        }

        #endregion // construction

        #region Public Methods

        public void Add(WaitingResource wr)
        {
            // Counted before the limits below are checked, so Count can exceed the sum of the
            // stored page counts.
            Count++;

            if (null == _resources)
            {
                _resources = new FilesToPages();
            }

            PagesToResource ptr = null;

            // The check uses > rather than >=, so up to 101 files are stored. After that,
            // resources for every file, including files already stored, are dropped.
            const int MAX_FILES = 100;

            // if the collection grows unreasonably large, we will not follow it further.
            if (_resources.Count > MAX_FILES)
                return;

            if (!_resources.TryGetValue(wr.File, out ptr))
            {
                _resources.Add(wr.File, ptr = new PagesToResource());
            }

            // The same rule applies per file: up to 1,001 pages are stored, after which even pages
            // already stored stop gaining counts.
            const int MAX_PAGES = 1000;
            WaitingResource wr2 = null;

            // if the collection grows unreasonably large, we will not follow it further.
            if (ptr.Count > MAX_PAGES)
                return;

            if (!ptr.TryGetValue(wr.Page, out wr2))
            {
                // A copy is stored so later Adds to the stored entry do not change the caller's
                // WaitingResource.
                ptr.Add(wr.Page, new WaitingResource(wr));
            }
            else
            {
                wr2.Add(wr);
            }
        }

        /// <summary>
        /// Count grows by the source's Count, not by the one that each inner Add counts.
        /// </summary>
        public void Add(WaitingDatabase wd)
        {
            // The total is taken before the inner Adds, each of which raises Count by one, and is
            // written back afterwards. For example, 3 + 7 gives 10 however many page entries are
            // copied.
            int count = Count + wd.Count;
            if (null != wd._resources)
            {
                foreach (PagesToResource ptr in wd._resources.Values)
                {
                    foreach (WaitingResource wr in ptr.Values)
                        Add(wr);
                }
            }
            Count = count;
        }

        public List<WaitingResource> GetSortedWaitingResources()
        {
            if (null == _resources)
                return null;

            if (_resources.Count < 1)
                return null;

            List<WaitingResource> new_wr = new List<WaitingResource>();
            foreach (PagesToResource ptr in _resources.Values)
            {
                foreach (WaitingResource wr in ptr.Values)
                {
                    new_wr.Add(wr);
                }
            }

            // Sorted by Count in descending order; List.Sort is not stable, so entries with equal
            // counts have no defined order.
            new_wr.Sort((wr1, wr2) => { return wr1.Count.CompareTo(wr2.Count) * -1; });
            return new_wr;
        }
        #endregion // methods
    }
}
