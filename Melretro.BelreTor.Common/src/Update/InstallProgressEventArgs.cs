/*
 * Event data whose phase, percentage and message are set only inside this assembly, for
 * ProductUpdater's InstallProgressChanged handlers.
 */
#region Using Directives

using System;

#endregion

namespace Melretro.BelreTor.Common.Update
{
    public class InstallProgressEventArgs : EventArgs
    {
        public InstallPhase Phase
        {
            get; internal set;
        }

        public double PercentComplete
        {
            get; internal set;
        }

        public string Message
        {
            get; internal set;
        }
    }
}
