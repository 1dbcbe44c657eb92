using System;
using System.Collections.Generic;
using Melretro.BelreTor.Common.Configuration;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.State;
using Microsoft.Test.CommandLineParsing;

namespace Melretro.BelreTor.AnalysisEngine.Commands
{
    /// <summary>
    /// A command that works on a server: <c>--server host[,port]</c>, <c>--user</c> and
    /// <c>--password</c> (SQL login); for an Amazon RDS server, <c>--accesskey</c> and
    /// <c>--secretkey</c> (AWS credentials).
    /// </summary>
    internal abstract class ServerCommand : Command
    {
        public string Server { get; set; }

        public string User { get; set; }

        public string Password { get; set; }

        public string AccessKey { get; set; }

        public string SecretKey { get; set; }

        protected SqlConnectionInfo GetConnectionInfo()
        {
            return new SqlConnectionInfo { InstanceName = Server, UserName = User, Password = Password, AccessKey = AccessKey, SecretKey = SecretKey };
        }

        /// <summary>
        /// A state that prints every change as it happens.
        /// </summary>
        protected static AnalysisState GetPrintingState()
        {
            AnalysisState state = new AnalysisState();
            state.Changed += s => Console.WriteLine("[{0} {1}/{2}] {3}", s.StateType, s.Step, s.TotalSteps, s.Message);
            return state;
        }

        /// <summary>
        /// Each public property or field of the object as "name: value".
        /// </summary>
        protected static void PrintMembers(string title, object values)
        {
            Console.WriteLine(title);
            foreach (var property in values.GetType().GetProperties())
            {
                Console.WriteLine("  {0}: {1}", property.Name, property.GetValue(values));
            }
            foreach (var field in values.GetType().GetFields())
            {
                Console.WriteLine("  {0}: {1}", field.Name, field.GetValue(values));
            }
        }

        /// <summary>
        /// Each exception as "Exception: message (inner message)".
        /// </summary>
        protected static void PrintExceptions(IEnumerable<Exception> exceptions)
        {
            foreach (Exception ex in exceptions)
            {
                Console.WriteLine("Exception: {0}{1}", ex.Message, ex.InnerException == null ? string.Empty : " (" + ex.InnerException.Message + ")");
            }
        }
    }
}
