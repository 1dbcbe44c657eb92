// Stand-in for the DeployLX licensing library (DeployLX.Licensing.v4), which is not served by any package
// registry. It holds no licence and reaches no licence server: Validate always refuses as for a missing
// licence, and Deactivate always fails. Only the members the back end calls.
using System;

namespace DeployLX.Licensing.v4
{
    public class LicenseValidationRequestInfo
    {
        public bool DisableCache { get; set; }
        public bool DontShowForms { get; set; }
    }

    public class ValidationHelpEventArgs : EventArgs
    {
    }

    public class NoLicenseException : Exception
    {
        public NoLicenseException(string message) : base(message) { }
    }

    public class TimeMonitor
    {
        public TimeSpan TimeRemaining { get; internal set; }
    }

    /// <summary>A validated licence; the stand-in never validates one, so none is ever made.</summary>
    public class SecureLicense
    {
        internal SecureLicense() { }
        public bool IsTrial { get; internal set; }
        public bool IsActivated { get; internal set; }
        public string Type { get; internal set; }
        public string SerialNumber { get; internal set; }
        public TimeMonitor GetTimeMonitor() { return null; }
    }

    public static class SecureLicenseManager
    {
        public static event EventHandler<ValidationHelpEventArgs> HelpRequested;

        public static SecureLicense Validate(object instance, Type type, LicenseValidationRequestInfo requestInfo)
        {
            throw new NoLicenseException("No valid license was found for " + type.FullName + ".");
        }

        public static bool Deactivate(SecureLicense license, object instance, Type type, LicenseValidationRequestInfo requestInfo)
        {
            return false;
        }
    }
}
