/*
 * Identifies one waited-on page by database, file and page number, with a count of how many times
 * it was seen.
 */
using System.Data.SqlClient;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors.WaitingObjects
{
    internal class WaitingResource
    {
        #region Properties

        public uint DB { get; private set; }

        public uint File { get; private set; }

        public ulong Page { get; private set; }

        public int Count { get; private set; }

        #endregion // properties

        #region Constructors

        public WaitingResource(uint db, uint file, ulong page)
        {
            DB = db;
            File = file;
            Page = page;
            // A resource built from parsed text stands for a single sighting.
            Count = 1;
        }

        public WaitingResource(WaitingResource wr)
            : this(wr.DB, wr.File, wr.Page)
        {
            // The copy keeps the source's count instead of 1, so merged entries keep their totals.
            Count = wr.Count;
        }

        #endregion // construction

        #region Public Methods

        public void Add(WaitingResource wr)
        {
            Count += wr.Count;
        }

        #endregion // custom methods
    }
}
