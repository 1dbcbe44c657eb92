using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using BBS.TracerX;
using Melretro.BelreTor.Common.Helpers;
using Melretro.BelreTor.Common.ShowPlan;

namespace Melretro.BelreTor.AnalysisEngine.Helpers
{
    /// <summary>
    /// Walks an object tree, such as a deserialized showplan, depth first through the public properties of
    /// its objects and the items of its arrays, handing each object to Process; the objects below one for
    /// which Process returns false are not walked. Statements that call a system stored procedure are left
    /// out with all they hold.
    /// </summary>
    internal abstract class TraverseObjectProps
    {
        private static Logger _logX = Logger.GetLogger("TraverseObjectProps");

        private readonly SqlSystemObjectManager _ssom;

        /// <summary>
        /// The objects above the one being processed, the nearest on top.
        /// </summary>
        private readonly Stack<object> _parents = new Stack<object>();

        protected TraverseObjectProps(SqlSystemObjectManager ssom)
        {
            _ssom = ssom;
        }

        /// <summary>
        /// Walks the tree below and including root.
        /// </summary>
        public void Traverse(object root)
        {
            using (_logX.DebugCall("Traverse"))
            {
                Walk(root);
            }
        }

        /// <summary>
        /// Handles one object of the tree; false keeps the walk out of the objects below it.
        /// </summary>
        protected abstract bool Process(object o);

        /// <summary>
        /// The nearest object of type T above the one being processed, or null.
        /// </summary>
        protected T GetParent<T>() where T : class
        {
            foreach (object parent in _parents)
            {
                T t = parent as T;
                if (t != null)
                {
                    return t;
                }
            }
            return null;
        }

        private void Walk(object o)
        {
            if (o == null || o is string || o.GetType().IsValueType)
            {
                return;
            }
            IEnumerable items = o as IEnumerable;
            if (items != null)
            {
                foreach (object item in items)
                {
                    Walk(item);
                }
                return;
            }
            StmtSimpleType stmt = o as StmtSimpleType;
            if (stmt != null && stmt.StoredProc != null && _ssom.IsSystemStoredProc(stmt.StoredProc.ProcName))
            {
                return;
            }
            if (!Process(o))
            {
                return;
            }

            _parents.Push(o);
            foreach (PropertyInfo property in o.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.GetIndexParameters().Length == 0)
                {
                    Walk(property.GetValue(o));
                }
            }
            _parents.Pop();
        }
    }
}
