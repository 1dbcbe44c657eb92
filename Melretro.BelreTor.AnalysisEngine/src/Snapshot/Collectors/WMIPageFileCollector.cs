using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.BelreTor.AnalysisEngine.Snapshot.WMI;
using BBS.TracerX;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors
{
    /// <summary>
    /// Enumerates Win32_PageFileUsage and groups every reading by page file name across
    /// collections.
    /// </summary>
    internal class WMIPageFileCollector : EnumWMICollectorBase
    {
        override public string GetNonObfuscatedClassName()
        {
            return "WMIPageFileCollector"; 
        }

        /// <summary>
        /// Returns the count of page file names that match the search.  The predicate is evaluated for each page file
        /// name found and must evaluate to boolean; only names for which it returns true are counted.
        /// </summary>
        public int GetPageFileCount(Func<string, bool> predicate)
        {
            // Counts distinct names, so a page file seen in several collections counts once. A
            // null predicate throws ArgumentNullException.
            return _pageFiles.Keys.Count(predicate);
        }

        /// <summary>
        /// A general purpose search of the page file names found on the server.  The search algorithm is entirely defined by 
        /// the predicate.
        /// </summary>
        public IEnumerable<string> FindPageFileNames(Func<string, bool> predicate)
        {
           // Deferred: the predicate runs when the result is enumerated, against the names known
           // at that time.
           return _pageFiles.Keys.Where(predicate);
        }
        
        private Dictionary<string, WMIPageFileSnapshots> _pageFiles = new Dictionary<string, WMIPageFileSnapshots>();
        private WmiPageFileSnapshot _snapshot;
        private static Logger _logX = Logger.GetLogger("WMIPageFileCollector");
        
        public WMIPageFileCollector(ServerVersion ver, int interval, int max)
            : base(ver, "Win32_PageFileUsage", WMIPageFile.GetPropNames(), interval, max)
        {
            _snapshot = new WmiPageFileSnapshot(ServerName);
        }

        protected override void AddSnapshot(List<WMIObjectProperties> wmiObjects)
        {
            WMIPageFileSnapshots list = null;
            int i = _snapshot.WmiPageFile.Rows.Count;
            foreach (WMIObjectProperties wop in wmiObjects)
            {
                WMIPageFile wmiPageFile = new WMIPageFile(wop);
                DataRow dr = _snapshot.WmiPageFile.NewRow();
                _snapshot.WmiPageFile.Rows.Add(dr);
                _snapshot.WmiPageFile.Rows[i]["Name"] = wmiPageFile.Name;
                // The first sighting of a name creates its list and is logged; later readings of
                // that name are appended.
                if (!_pageFiles.TryGetValue(wmiPageFile.Name, out list))
                {
                    _pageFiles.Add(wmiPageFile.Name, list = new WMIPageFileSnapshots());
                    _logX.Debug("Page file found: ", wmiPageFile.Name);
                }
                list.Add(wmiPageFile);
                i++;
            }
            Snapshots.Add(_snapshot);
            base.AddSnapshot(wmiObjects);
        }
    }
}
