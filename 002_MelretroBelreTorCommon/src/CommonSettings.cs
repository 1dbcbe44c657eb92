using System;
using System.IO;

namespace Melretro.BelreTor.Common
{
    /// <summary>
    /// Settings shared by the engine and the common library, with their defaults in code. The start
    /// (or a test) may change a value for the run.
    /// </summary>
    public class CommonSettings
    {
        private static readonly CommonSettings _default = new CommonSettings();

        public static CommonSettings Default
        {
            get { return _default; }
        }

        /// <summary>
        /// Folder that holds saved analysis results (*.sdr) and downloads.
        /// </summary>
        public string AnalysisResultsFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Melretro", "BelreTor", "Results");

        /// <summary>
        /// Saved results older than this many days are removed by grooming.
        /// </summary>
        public int AnalysisResultsHistoryLimitInDays { get; set; } = 90;

        public string GetAnalysisResultsFolder()
        {
            return AnalysisResultsFolder;
        }

        public int GetAnalysisResultsHistoryLimitInDays()
        {
            return AnalysisResultsHistoryLimitInDays;
        }
    }
}
