/*
 * Gathers a parsed T-SQL fragment and every fragment nested in it into a list, using a visitor
 * that records each node it is handed, then returns an enumerator over that list; the whole tree
 * is collected before the first item is returned.
 */
using System.Collections.Generic;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace Melretro.BelreTor.AnalysisEngine.Helpers
{
    /// <summary>
    /// Walks a parsed T-SQL fragment and every fragment inside it, each parent before its children.
    /// </summary>
    internal class TSqlFragmentWalker
    {
        public IEnumerator<TSqlFragment> GetEnumerator(TSqlFragment root, bool includeRoot)
        {
            Collector collector = new Collector();
            root.Accept(collector);
            if (!includeRoot)
            {
                // The root is visited first, so it is the list's first item.
                collector.Fragments.RemoveAt(0);
            }
            return collector.Fragments.GetEnumerator();
        }

        private class Collector : TSqlFragmentVisitor
        {
            public readonly List<TSqlFragment> Fragments = new List<TSqlFragment>();

            public override void Visit(TSqlFragment node)
            {
                Fragments.Add(node);
            }
        }
    }
}
