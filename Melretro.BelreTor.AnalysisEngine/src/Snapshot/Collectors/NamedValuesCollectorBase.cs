/*
 * Loads each completed result into a DataTable and passes it to AddSnapshot, which subclasses
 * override; the base AddSnapshot does nothing.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    internal abstract class NamedValuesCollectorBase : SqlCollector
    {
        public NamedValuesCollectorBase(String cmdText, int interval, int max) : base(cmdText, interval, max) { }
        
        protected override void CommandComplete(SqlDataReader rd, long ellapsed)
        {
            DataTable dt = new DataTable();
            try
            {
                dt.Load(rd);
            }
            catch (Exception e)
            {
                // A load failure is reported here, but AddSnapshot still runs afterwards with
                // whatever rows were loaded, possibly none.
                HandleError("NamedValuesCollectorBase.CommandComplete", e);
            }
            AddSnapshot(dt);
        }

        protected virtual void AddSnapshot(DataTable dt)
        {
        }

    }
}
