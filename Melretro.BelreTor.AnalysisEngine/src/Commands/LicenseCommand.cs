/*
 * Prints the state of the installed licence, or a notice when validation finds none; the trial and
 * beta flags are printed in either case.
 */
using System;
using Melretro.BelreTor.Common.License;
using Microsoft.Test.CommandLineParsing;

namespace Melretro.BelreTor.AnalysisEngine.Commands
{
    /// <summary>
    /// Validates the installed licence and prints its state; <c>--deactivate</c> also deactivates it.
    /// </summary>
    internal class LicenseCommand : Command
    {
        public bool Deactivate { get; set; }

        public override void Execute()
        {
            LicenseInfo info = LicenseManager.Validate(false);
            // A null from validation means no valid licence.
            if (info == null)
            {
                Console.WriteLine("No valid license was found.");
            }
            else
            {
                Console.WriteLine("License {0} ({1}), activated: {2}, days to expire: {3}", info.SerialNumber, info.LicenseType, info.IsActivated, info.DaysToExpire);
            }
            Console.WriteLine("Trial: {0}, Beta: {1}", LicenseManager.IsTrialLicense, LicenseManager.IsBetaLicense);
            if (Deactivate)
            {
                // Deactivation runs after the state is printed, so the lines above show the
                // licence as it was before.
                Console.WriteLine(LicenseManager.Deactivate() ? "License deactivated." : "License deactivation failed.");
            }
        }
    }
}
