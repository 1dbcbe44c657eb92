using System;
using Melretro.BelreTor.AnalysisEngine.Properties;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;

namespace Melretro.BelreTor.AnalysisEngine.Batches
{
    /// <summary>
    /// Finds the text of an analysis batch for a server version. A batch may exist once per
    /// version, its name then ending in the year of the first version it is for (e.g.
    /// DBProperties2012); the newest one not above the server's version is taken, else the batch
    /// without a year.
    /// </summary>
    public static class BatchFinder
    {
        /// <summary>
        /// Name suffixes from newest to oldest, with the major version each stands for.
        /// </summary>
        private static readonly Tuple<string, int>[] VersionSuffixes =
        {
            Tuple.Create("2016", 13),
            Tuple.Create("2014", 12),
            Tuple.Create("2012", 11),
            Tuple.Create("2008", 10),
            Tuple.Create("2005", 9)
        };

        public static string GetBatch(string name, ServerVersion ver)
        {
            foreach (Tuple<string, int> suffix in VersionSuffixes)
            {
                string batch = suffix.Item2 <= ver.Major ? BatchResources.ResourceManager.GetString(name + suffix.Item1, BatchResources.Culture) : null;
                if (batch != null)
                {
                    return batch;
                }
            }
            string plain = BatchResources.ResourceManager.GetString(name, BatchResources.Culture);
            if (plain == null)
            {
                throw new ArgumentException(string.Format("No batch {0} for server version {1}", name, ver), "name");
            }
            return plain;
        }
    }
}
