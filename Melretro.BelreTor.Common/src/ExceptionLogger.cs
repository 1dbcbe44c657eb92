using System;
using BBS.TracerX;

namespace Melretro.BelreTor.Common
{
    /// <summary>
    /// Writes an exception, with its inner exceptions, to a logger.
    /// </summary>
    public static class ExceptionLogger
    {
        private static readonly Logger _logX = Logger.GetLogger("ExceptionLogger");

        public static void Log(string message, Exception ex)
        {
            Log(_logX, message, ex);
        }

        public static void Log(Logger log, string message, Exception ex)
        {
            log.Error(message, ex);
        }
    }
}
