using System;
using Melretro.BelreTor.Common.Audit;

namespace Melretro.BelreTor.Common.Configuration
{
    /// <summary>
    /// One optimization request: the server it runs on, whether it undoes the fix, and the event
    /// that reports its progress.
    /// </summary>
    public class OptimizationConfiguration
    {
        private readonly Guid _requestId = Guid.NewGuid();

        public SqlConnectionInfo ConnectionInfo { get; set; }

        /// <summary>
        /// True to run the recommendations' undo scripts instead of their fixes.
        /// </summary>
        public bool Undoflag { get; set; }

        public event OptimizationStatusHandler StatusChanged;

        /// <summary>
        /// Raises <see cref="StatusChanged"/> with this request's id.
        /// </summary>
        public void FireStatusChanged(OptimizationStatus status, object data)
        {
            OptimizationStatusHandler handler = StatusChanged;
            if (handler != null)
            {
                handler(_requestId, status, data);
            }
        }
    }
}
