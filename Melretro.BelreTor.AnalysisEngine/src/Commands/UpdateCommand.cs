/*
 * Points the updater's downloader at the metadata and the product, then either compares versions
 * or downloads and installs. Only an ApplicationException from reading the metadata is caught.
 * Failures of the download or install are read from the downloader's phase instead.
 */
using System;
using Melretro.BelreTor.Common.Helpers;
using Melretro.BelreTor.Common.Update;
using Microsoft.Test.CommandLineParsing;

namespace Melretro.BelreTor.AnalysisEngine.Commands
{
    /// <summary>
    /// Reads the product metadata at <c>--metadataurl</c> for <c>--productname</c>; with <c>--check</c> prints the
    /// version offered against the running one, else downloads the package into the results folder and installs it,
    /// printing each progress event.
    /// </summary>
    internal class UpdateCommand : Command
    {
        public string MetadataUrl { get; set; }

        public string ProductName { get; set; }

        public bool Check { get; set; }

        public override void Execute()
        {
            ProductUpdater updater = new ProductUpdater();
            ProductDownloader downloader = updater.Downloader;
            downloader.MetadataUrl = MetadataUrl;
            downloader.ProductName = ProductName;
            if (Check)
            {
                try
                {
                    downloader.LoadMetadata();
                    Console.WriteLine("Version offered: {0}, running: {1}", downloader.ServerVersion, ApplicationHelper.AssemblyVersion);
                }
                catch (ApplicationException ex)
                {
                    Fail(ex);
                }
                // Checking never downloads or installs.
                return;
            }
            // The handler is attached before Download and Install are called.
            updater.InstallProgressChanged += (sender, e) => Console.WriteLine("{0} {1:0}% {2}", e.Phase, e.PercentComplete, e.Message);
            downloader.Download();
            if (downloader.Phase != InstallPhase.Error)
            {
                // Install runs only when the download did not end in the error phase.
                updater.Install(IntPtr.Zero);
            }
            // The phase is read again after Install, so an error from either step is reported
            // once, with the downloader's exception.
            if (downloader.Phase == InstallPhase.Error)
            {
                Fail(downloader.InstallException);
            }
        }

        private static void Fail(Exception ex)
        {
            Console.Error.WriteLine("Update failed: {0}", ex.Message);
            Environment.ExitCode = 1;
        }
    }
}
