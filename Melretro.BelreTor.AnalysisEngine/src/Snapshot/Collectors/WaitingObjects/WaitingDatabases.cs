/*
 * Maps database id to WaitingDatabase. Its Add overloads create the entry for an id on first use,
 * so callers can add single resources, whole databases or another collection without checking for
 * the key first.
 */
using System.Data.SqlClient;
using System.Collections.Generic;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors.WaitingObjects
{
    internal class WaitingDatabases : Dictionary<uint, WaitingDatabase>
    {
        #region Public Methods

        public void Add(WaitingResource wr)
        {
            WaitingDatabase wd;
            if (!TryGetValue(wr.DB, out wd))
            {
                base.Add(wr.DB, wd = new WaitingDatabase(wr.DB));
            }
            wd.Add(wr);
        }

        public void Add(WaitingDatabase addWD)
        {
            WaitingDatabase wd;
            if (!TryGetValue(addWD.ID, out wd))
            {
                // A new id gets a copy made by the WaitingDatabase copy constructor, so the stored
                // entry is separate from the caller's.
                base.Add(addWD.ID, new WaitingDatabase(addWD));
            }
            else
            {
                wd.Add(addWD);
            }
        }

        public void Add(WaitingDatabases databases)
        {
            foreach (WaitingDatabase wd in databases.Values)
            {
                Add(wd);
            }
        }
        #endregion // methods
    }
}
