/*
 * A contract for a dialog that collects a user name and password, shown over a parent window
 * handle.
 */
namespace Melretro.BelreTor.Common.Helpers
{
    using System;

    public interface ICredentialDialog
    {
        string Message { get; set; }
        string Caption { get; set; }
        string User { get; set; }
        string Password { get; set; }
        /// <summary>
        /// Its bool result reports the dialog's outcome, and User and Password hold the entries.
        /// </summary>
        bool ShowDialog (IntPtr parent);
    }
}
