namespace Melretro.BelreTor.AnalysisEngine.Properties
{
    /// <summary>
    /// The engine's settings, with their defaults in code.
    /// </summary>
    internal class Settings
    {
        private static readonly Settings _default = new Settings();

        public static Settings Default
        {
            get { return _default; }
        }

        /// <summary>
        /// Recommendations one analyzer keeps at most; zero or less keeps all.
        /// </summary>
        public int Max_RecommendationsPerAnalyzer { get; set; } = 100;

        /// <summary>
        /// Recommendations of one type an analyzer keeps at most; zero or less keeps all.
        /// </summary>
        public int Max_RecommendationsPerType { get; set; } = 25;

        /// <summary>
        /// Command timeout of the WMI batches, in minutes.
        /// </summary>
        public int EnumWMICommandTimeoutInMinutes { get; set; } = 5;
    }
}
