namespace Melretro.BelreTor.Common.Services
{
    /// <summary>
    /// Applies or undoes the fixes of recommendations on a server.
    /// </summary>
    public interface IOptimizationEngine
    {
        /// <summary>Starts the run; it goes on in the background.</summary>
        void Run();

        /// <summary>Waits until the run has finished.</summary>
        void Wait();
    }
}
