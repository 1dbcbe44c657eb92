namespace Melretro.BelreTor.AnalysisEngine.Batches
{
    /// <summary>
    /// Values shared by the commands that run the analysis batches.
    /// </summary>
    public static class BatchConstants
    {
        /// <summary>
        /// Command timeout, in seconds, for an analysis batch.
        /// </summary>
        public const int DefaultCommandTimeout = 120;
    }
}
