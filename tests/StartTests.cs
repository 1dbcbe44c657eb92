/*
 * Runs the program in-process with Console output and error captured, as the shared Run helper
 * that the other test classes use, and tests license reporting and command dispatch. Console
 * writers and CommonSettings are process-wide, so the assembly attribute turns off parallel test
 * execution.
 */
using System;
using System.IO;
using Melretro.BelreTor.AnalysisEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Melretro.BelreTor.Tests
{
    public class StartTests
    {
        /// <summary>Runs the program as its users do and returns its exit code, output and error output.</summary>
        internal static (int Code, string Out, string Err) Run(params string[] args)
        {
            // The original writers are kept so that the finally block can restore them even if
            // Main throws. Without that, later tests and the runner would keep writing into a dead
            // StringWriter.
            TextWriter oldOut = Console.Out, oldErr = Console.Error;
            StringWriter output = new StringWriter(), error = new StringWriter();
            Console.SetOut(output);
            Console.SetError(error);
            try
            {
                int code = Program.Main(args);
                // The writers are read only after Main returns, so they hold everything it wrote.
                return (code, output.ToString(), error.ToString());
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetError(oldErr);
            }
        }

        [Fact]
        public void LicenseWithoutALicenseReportsTrialAndDeactivationFails()
        {
            // With no license present, the command still exits 0: it reports trial state and a
            // failed deactivation on standard output.
            var run = Run("license", "--deactivate");
            Assert.Equal(0, run.Code);
            Assert.Contains("No valid license was found.", run.Out);
            Assert.Contains("Trial: True, Beta: False", run.Out);
            Assert.Contains("License deactivation failed.", run.Out);
        }

        [Theory]
        [InlineData()]
        [InlineData("NoSuchCommand")]
        public void NoOrUnknownCommandListsTheCommandsAndFails(params string[] args)
        {
            var run = Run(args);
            Assert.Equal(1, run.Code);
            // The command list goes to error output, not standard output.
            Assert.Contains("Commands: ", run.Err);
            Assert.Contains("License", run.Err);
        }

        [Fact]
        public void UnknownOptionFails()
        {
            // The command name is matched here as "License" and above as "license".
            var run = Run("License", "--nosuchoption");
            Assert.Equal(1, run.Code);
            Assert.Contains("Unknown option", run.Err);
        }
    }
}
