using System;

namespace Melretro.BelreTor.Common.Configuration
{
    /// <summary>
    /// How to reach one SQL Server instance.
    /// </summary>
    [Serializable]
    public class SqlConnectionInfo
    {
    }
}
