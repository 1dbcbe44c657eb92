using System;

namespace Melretro.BelreTor.Common.Configuration
{
    /// <summary>
    /// The machine that remote WMI queries go to.
    /// </summary>
    [Serializable]
    public class WmiConnectionInfo
    {
        public string MachineName { get; set; }
    }
}
