namespace Melretro.BelreTor.AnalysisEngine.Cancel
{
    /// <summary>
    /// Work that can be asked to stop.
    /// </summary>
    public interface ICancelable
    {
        void Cancel();
        bool IsCancelled { get; }
    }
}
