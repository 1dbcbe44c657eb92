/*
 * Declares two status-callback delegates, each taking a request ID, a status and a data object,
 * and a three-value StretchRange enum.
 */
using System;
using Melretro.BelreTor.Common.Audit;

namespace Melretro.BelreTor.Common.Configuration
{
    public delegate void AnalysisStatusHandler(Guid requestId, AnalysisStatus status, Object data);
    public delegate void OptimizationStatusHandler(Guid requestId, OptimizationStatus status, Object data);
    
    [Serializable]
    public enum StretchRange
    {
        Up   = 0,
        Down = 1,
        None = 2,
    }
}
