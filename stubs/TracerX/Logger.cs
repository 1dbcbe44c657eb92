// Stand-in for the TracerX logging library (BBS.TracerX), which is not served by any package registry.
// Only the members the back end calls. Each line written carries the time, level, logger name and text;
// lines go to the file named by the TRACERX_LOG environment variable, or, without it, errors go to stderr.
using System;
using System.IO;

namespace BBS.TracerX
{
    public class Logger
    {
        private static readonly object Sync = new object();
        private readonly string _name;

        private Logger(string name)
        {
            _name = name;
        }

        public static Logger GetLogger(string name)
        {
            return new Logger(name);
        }

        public void Debug(params object[] msgs) { Write("DEBUG", string.Join(" ", msgs)); }
        public void Info(params object[] msgs) { Write("INFO", string.Join(" ", msgs)); }
        public void Error(params object[] msgs) { Write("ERROR", string.Join(" ", msgs)); }
        public void DebugFormat(string format, params object[] args) { Write("DEBUG", string.Format(format, args)); }
        public void InfoFormat(string format, params object[] args) { Write("INFO", string.Format(format, args)); }
        public void ErrorFormat(string format, params object[] args) { Write("ERROR", string.Format(format, args)); }

        public CallEnder DebugCall(string method = null) { return new CallEnder(this, "DEBUG", method); }
        public CallEnder InfoCall(string method = null) { return new CallEnder(this, "INFO", method); }

        private void Write(string level, string text)
        {
            string file = Environment.GetEnvironmentVariable("TRACERX_LOG");
            string line = string.Format("{0:O} {1} {2}: {3}", DateTime.Now, level, _name, text);
            lock (Sync)
            {
                if (!string.IsNullOrEmpty(file)) File.AppendAllText(file, line + Environment.NewLine);
                else if (level == "ERROR") Console.Error.WriteLine(line);
            }
        }

        /// <summary>Logs the entry to a call when made and its exit when disposed.</summary>
        public class CallEnder : IDisposable
        {
            private readonly Logger _logger;
            private readonly string _level;
            private readonly string _method;

            internal CallEnder(Logger logger, string level, string method)
            {
                _logger = logger;
                _level = level;
                _method = method ?? "call";
                _logger.Write(_level, "Entering " + _method);
            }

            public void Dispose()
            {
                _logger.Write(_level, "Leaving " + _method);
            }
        }
    }
}
