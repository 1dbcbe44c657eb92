using System;

namespace Melretro.BelreTor.AnalysisEngine
{
    /// <summary>
    /// A source of progress changes: description, percent complete and cancellation.
    /// </summary>
    public interface IProgressMonitor
    {
        event EventHandler<ProgressChangedEventArgs> PropertyChanged;
    }
}
