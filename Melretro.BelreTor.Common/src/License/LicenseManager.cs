/*
 * Validates the application's license through the licensing library and keeps the result in static
 * state shared by every caller. Validate clears the cached license and info, runs a fresh
 * validation, and turns the returned license into a LicenseInfo that the static properties read.
 * Deactivate then acts on the license from the most recent validation. FormVisible reports when a
 * validation or deactivation that may show forms is running, and help requests raised by the
 * library go to LicenseHelp subscribers.
 */
using System;
using System.Diagnostics;
using DeployLX.Licensing.v4;
using BBS.TracerX;

namespace Melretro.BelreTor.Common.License {
    public class LicenseManager {
        private static readonly Logger Log = Logger.GetLogger("LicenseManager");

        /// <summary>
        /// True only while Validate with showForms, or Deactivate, is running; finally blocks reset
        /// it so an exception cannot leave it set.
        /// </summary>
        private static bool _formVisible = false;

        private static SecureLicense _license;
        private static LicenseInfo _info;

        public delegate void LicenseHelpEventHandler();

        private static LicenseHelpEventHandler LicenseHelpHandler;
        public static event LicenseHelpEventHandler LicenseHelp 
        {
            add { LicenseHelpHandler += value; }
            remove { LicenseHelpHandler -= value; }
        }

        #region Custom Properties

        public static bool IsBetaLicense
        {
            get { return _info != null && _info.IsBeta; }
        }

        public static bool IsTrialLicense
        {
            get
            {
                // With no validated info, either before Validate or after a failed validation, the
                // license counts as a trial.
                return _info == null || _info.IsTrial;
            }
        }

        public static bool IsLimitedTrialMode
        {
            get
            {
                // Constant false; nothing in this class sets a limited trial mode.
                return false;
            }
        }

        #endregion

        #region License Methods

        public static LicenseInfo Validate()
        {
            return Validate(true);
        }

        public static LicenseInfo Validate(bool showForms)
        {
            using (Log.InfoCall())
            {
                // Cleared first so a failed validation leaves both null and Validate returns null
                // rather than a stale result.
                _license = null;
                _info = null;

                try
                {
                    LicenseValidationRequestInfo requestInfo = new LicenseValidationRequestInfo();
                    if (showForms)
                    {
                        _formVisible = true;
                    }
                    // Forces a fresh check instead of reusing a cached validation result.
                    requestInfo.DisableCache = true;
                    requestInfo.DontShowForms = !showForms;

                    SecureLicenseManager.HelpRequested += HelpRequested;

                    _license = SecureLicenseManager.Validate(null, typeof(LicenseManager), requestInfo);
                    _info = GetLicenseInfo(_license);
                }
                catch (Exception ex)
                {
                    Log.Error("An error occurred while validating the license.", ex);
                }
                finally
                {
                    if (showForms)
                    {
                        _formVisible = false;
                    }
                }

                return _info;
            }
        }

        #endregion

        public static bool FormVisible
        {
            get { return _formVisible; }
        }

        #region Utility Methods

        private static LicenseInfo GetLicenseInfo(SecureLicense license)
        {
            using (Log.InfoCall())
            {
                LicenseInfo info = new LicenseInfo();

                Log.Info("License Info: ", license);
                // Any license is reported as unexpired and unlimited, and every license that is
                // not a trial is reported as permanent.
                info.IsExpired = false;
                info.IsPermanent = !license.IsTrial;
                info.IsUnlimited = true;
                info.IsActivated = license.IsActivated;
                info.IsTrial = license.IsTrial;
                // Case-insensitive match, so "beta edition" also counts as beta.
                info.IsBeta = (0 == string.Compare(license.Type, "Beta Edition", true));
                info.LicenseType = license.Type;
                info.SerialNumber = license.SerialNumber;
                try
                {
                    TimeMonitor monitor = license.GetTimeMonitor();
                    if (monitor != null)
                    {
                        // TotalDays is truncated toward zero, so 2.9 days remaining gives 2. If
                        // the monitor is null or getting it throws, DaysToExpire stays 0.
                        info.DaysToExpire = (int)monitor.TimeRemaining.TotalDays;
                    }
                }
                catch (Exception)
                {
                }

                return info;
            }
        }

        #endregion

        public static bool Deactivate()
        {
            try
            {
                _formVisible = true;

                // Uses the license cached by the last Validate, which is null if no validation has
                // succeeded.
                return SecureLicenseManager.Deactivate(_license, null, typeof(LicenseManager), null);
            }
            finally
            {
                _formVisible = false;
            }
        }

        #region Events

        private static void HelpRequested(object sender, ValidationHelpEventArgs e)
        {
            using (Log.InfoCall())
            {
                try
                {
                    if (LicenseHelpHandler != null) 
                    {
                        LicenseHelpHandler();
                    }
                    else
                    {
                        // With no LicenseHelp subscriber, opens the support page with the system's
                        // default handler and disposes any returned process handle at once.
                        using (Process.Start("http://www.vendor.example/support")) { }
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged and not rethrown to the licensing library.
                    Log.Error("An error occurred while trying to access license help.", ex);
                }
            }
        }

        #endregion
    }
}
