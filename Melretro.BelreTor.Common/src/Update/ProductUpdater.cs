/*
 * Installs the downloaded package through Windows Installer's msi.dll and turns the installer's
 * callback messages into progress events. Callers get the lazily created ProductDownloader, run
 * its Download, then call Install. Install silences the installer's own UI, registers MsiUiHandler
 * as an external UI handler and runs MsiInstallProduct. MsiUiHandler parses progress messages with
 * MsiProgressMessage into shared tick counters, which UpdateInstallProgress converts to a
 * percentage. The downloader and the installer both report through NotifyInstallProgressChanged,
 * and outcomes are recorded on the downloader's Phase and InstallException.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using BBS.TracerX;

#endregion

namespace Melretro.BelreTor.Common.Update
{
    public class ProductUpdater
    {
        /// <summary>
        /// Returns 0 on success, otherwise an error code that Install turns into an exception.
        /// </summary>
        [DllImport("msi.dll", EntryPoint="MsiInstallProduct", SetLastError=true, CharSet=CharSet.Auto)]
        private static extern uint MsiInstallProduct(string packagePath, string commandLine);
        /// <summary>
        /// Registers the managed callback that receives the message types selected by the filter.
        /// </summary>
        [DllImport("msi.dll", EntryPoint="MsiSetExternalUI", CharSet=CharSet.Auto, SetLastError=true)]
        private static extern uint MsiSetExternalUI([MarshalAs(UnmanagedType.FunctionPtr)] MsiUiCallbackDelegate handler, INSTALLLOGMODE filter, IntPtr context);
        /// <summary>
        /// Sets the installer's built-in UI level and the parent window for any dialog it still
        /// shows, returning the previous level.
        /// </summary>
        [DllImport("msi.dll", EntryPoint="MsiSetInternalUI", CharSet=CharSet.Auto)]
        private static extern INSTALLUILEVEL MsiSetInternalUI(INSTALLUILEVEL level, ref IntPtr parentWindow);
        [DllImport("msi.dll", EntryPoint="MsiEnableLog", CharSet=CharSet.Auto, SetLastError=true)]
        public static extern uint MsiEnableLog(INSTALLLOGMODE dwLogMode, string szLogFile, INSTALLLOGATTRIBUTES dwLogAttributes);

        /// <summary>
        /// Filter bits for MsiSetExternalUI. Several names share a value (PROGRESS and PROPERTYDUMP
        /// are both 0x400, EXTRADEBUG and TERMINATE 0x2000), so passing one selects the other too.
        /// </summary>
        [Flags]
        public enum INSTALLLOGMODE : uint
        {
            INSTALLLOGMODE_ACTIONDATA = 0x200U,
            INSTALLLOGMODE_ACTIONSTART = 0x100U,
            INSTALLLOGMODE_COMMONDATA = 0x800U,
            INSTALLLOGMODE_ERROR = 2U,
            INSTALLLOGMODE_EXTRADEBUG = 0x2000U,
            INSTALLLOGMODE_FATALEXIT = 1U,
            INSTALLLOGMODE_FILESINUSE = 0x20U,
            INSTALLLOGMODE_INFO = 0x10U,
            INSTALLLOGMODE_INITIALIZE = 0x1000U,
            INSTALLLOGMODE_LOGONLYONERROR = 0x4000U,
            INSTALLLOGMODE_OUTOFDISKSPACE = 0x80U,
            INSTALLLOGMODE_PROGRESS = 0x400U,
            INSTALLLOGMODE_PROPERTYDUMP = 0x400U,
            INSTALLLOGMODE_RESOLVESOURCE = 0x40U,
            INSTALLLOGMODE_SHOWDIALOG = 0x4000U,
            INSTALLLOGMODE_TERMINATE = 0x2000U,
            INSTALLLOGMODE_USER = 8U,
            INSTALLLOGMODE_VERBOSE = 0x1000U,
            INSTALLLOGMODE_WARNING = 4U
        }

        public enum INSTALLLOGATTRIBUTES
        {
            INSTALLLOGATTRIBUTES_APPEND = 1,
            INSTALLLOGATTRIBUTES_FLUSHEACHLINE = 2
        }

        /// <summary>
        /// Message types as they arrive in the callback's messageType; every value lies within the
        /// bits MessageTypeMask keeps, so a masked type can be compared directly.
        /// </summary>
        public enum INSTALLMESSAGE : long
        {
            INSTALLMESSAGE_ACTIONDATA  = 150994944L,
            INSTALLMESSAGE_ACTIONSTART = 134217728L,
            INSTALLMESSAGE_COMMONDATA  = 184549376L,
            INSTALLMESSAGE_ERROR       = 16777216L,
            INSTALLMESSAGE_FATALEXIT   = 0L,
            INSTALLMESSAGE_FILESINUSE  = 83886080L,
            INSTALLMESSAGE_INFO        = 67108864L,
            INSTALLMESSAGE_INITIALIZE  = 201326592L,
            INSTALLMESSAGE_OUTOFDISKSPACE = 117440512L,
            INSTALLMESSAGE_PROGRESS    = 167772160L,
            INSTALLMESSAGE_RESOLVESOURCE = 100663296L,
            INSTALLMESSAGE_SHOWDIALOG  = 234881024L,
            INSTALLMESSAGE_TERMINATE   = 218103808L,
            INSTALLMESSAGE_USER        = 50331648L,
            INSTALLMESSAGE_WARNING     = 33554432L
        }

        /// <summary>
        /// Levels can be combined with the flag values; Install uses None together with
        /// SourceResOnly.
        /// </summary>
        public enum INSTALLUILEVEL : uint
        {
            Basic = 3,
            Default = 1,
            EndDialog = 0x80,
            Full = 5,
            HideCancel = 0x20,
            NoChange = 0,
            None = 2,
            ProgressOnly = 0x40,
            Reduced = 4,
            SourceResOnly = 0x100
        }

        private static readonly Logger LOG = Logger.GetLogger("ProductUpdater");
        /// <summary>
        /// Return values for the callback; OK reports a message as handled.
        /// </summary>
        private const int OK = 1;
        private const int CANCEL = 2;
        /// <summary>
        /// Keeps the message-type bits of the callback's messageType and drops the rest.
        /// </summary>
        public const uint MessageTypeMask = 4278190080u;
        public event EventHandler<InstallProgressEventArgs> InstallProgressChanged;
        private ProductDownloader downloader;
        /// <summary>
        /// Progress state written by MsiUiHandler during MsiInstallProduct: installProgressMax is
        /// the total tick count and installProgress the ticks done so far.
        /// </summary>
        private int installProgressMax;
        private int installProgressTick;
        private int installProgress;
        /// <summary>
        /// Held in a field so the garbage collector cannot reclaim the delegate while msi.dll can
        /// still call through the pointer it was given.
        /// </summary>
        private MsiUiCallbackDelegate msiUiCallback;
        private readonly object installingObjectLock = new object();
        /// <summary>
        /// Guarded by installingObjectLock and set for the duration of Install.
        /// </summary>
        private bool installing = false;
        private string installMessage = string.Empty;
        private string installAction = string.Empty;

        public ProductUpdater()
        {
            msiUiCallback = new MsiUiCallbackDelegate(MsiUiHandler);
        }

        /// <summary>
        /// Created on first use with this updater as its progress sink, so both share one download
        /// state.
        /// </summary>
        public ProductDownloader Downloader
        {
            get
            {
                lock (this)
                {
                    if (downloader == null)
                        downloader = new ProductDownloader(this);
                    return downloader;
                }
            }
        }

        public bool Installing
        {
            get
            {
                bool installing;
                lock (installingObjectLock)
                {
                    installing = this.installing;
                }
                return installing;
            }
        }

        /// <summary>
        /// Expects Download to have finished. A downloader in the Error phase makes this throw, and
        /// a call while another Install runs returns at once.
        /// </summary>
        public void Install(IntPtr hWnd)
        {
            if (Downloader.Phase == InstallPhase.Error)
                throw new InvalidOperationException();

            lock (installingObjectLock)
            {
                if (installing)
                    return;
                installing = true;
            }
            NotifyInstallProgressChanged(InstallPhase.Installing, 0.0, string.Empty);

            // Uses the field directly; reading Downloader above has already created it.
            string msiPath = downloader.LocalMsiFilename;
            // Folder of this assembly, used as the install target so the product lands beside the
            // running code.
            string dir = Path.GetDirectoryName(new Uri(GetType().Assembly.CodeBase).LocalPath);
            try
            {
                
                LOG.InfoFormat("Installing {0} to {1}", msiPath, dir);
                IntPtr mainWindowhWnd = hWnd;
                // Hides the installer's own dialogs except source resolution, with hWnd as their
                // parent, so progress reaches the caller only through MsiUiHandler.
                MsiSetInternalUI(INSTALLUILEVEL.None | INSTALLUILEVEL.SourceResOnly, ref mainWindowhWnd);
                // PROPERTYDUMP and EXTRADEBUG carry the same bits as PROGRESS and TERMINATE, so
                // those message types are selected as well.
                MsiSetExternalUI(msiUiCallback, INSTALLLOGMODE.INSTALLLOGMODE_FATALEXIT | INSTALLLOGMODE.INSTALLLOGMODE_ERROR | INSTALLLOGMODE.INSTALLLOGMODE_WARNING | INSTALLLOGMODE.INSTALLLOGMODE_USER | INSTALLLOGMODE.INSTALLLOGMODE_INFO | INSTALLLOGMODE.INSTALLLOGMODE_ACTIONDATA | INSTALLLOGMODE.INSTALLLOGMODE_PROPERTYDUMP | INSTALLLOGMODE.INSTALLLOGMODE_EXTRADEBUG, IntPtr.Zero);
                // Runs the installation synchronously; both properties receive the assembly
                // folder, quoted so paths with spaces survive.
                uint status = MsiInstallProduct(msiPath, string.Format("INSTALLDIR=\"{0}\" TARGETDIR=\"{0}\"", dir));
                if (status != 0)
                {
                    string msiException = string.Empty;
                    // Only 1603 gets a specific message; any other nonzero status reports its
                    // number.
                    if (status == 1603)
                        msiException = "Installer package failed to execute. Please verify the product requirements and then download and run the product installer manually.";
                    else
                        msiException = string.Format("MSI error {0}:  {1}", status, "Dunno?!?");
                    throw new ApplicationException(msiException);
                }

                // Install outcomes are stored on the downloader, so its Phase and InstallException
                // describe the whole download-and-install sequence.
                downloader.Phase = InstallPhase.InstallComplete;
                NotifyInstallProgressChanged(InstallPhase.InstallComplete, 100.0, string.Empty);
            }
            catch (Exception ex)
            {
                LOG.ErrorFormat("Failed to install SQL doctor using installer {0}.  Reason: {1}", msiPath, ex.Message);
                downloader.InstallException = ex;
                downloader.Phase = InstallPhase.Error;
                NotifyInstallProgressChanged(InstallPhase.Error, 100.0, string.Empty);
            }
            // Reached after success or any caught failure, so a later Install can run.
            lock (installingObjectLock)
            {
                installing = false;
            }
        }

        /// <summary>
        /// Handlers run synchronously on the calling thread; with no subscribers the call does
        /// nothing.
        /// </summary>
        internal void NotifyInstallProgressChanged(InstallPhase phase, double percentComplete, string message)
        {
            if (this.InstallProgressChanged != null)
            {
                InstallProgressEventArgs e = new InstallProgressEventArgs
                {
                    Phase = phase,
                    PercentComplete = percentComplete,
                    Message = message
                };
                this.InstallProgressChanged(this, e);
            }
        }

        private int MsiUiHandler(IntPtr context, uint messageType, [MarshalAs(UnmanagedType.LPTStr)] string message)
        {
            try
            {
                // Masking removes the bits outside the type, so a message carrying extra flag bits
                // still matches its case.
                INSTALLMESSAGE type = (INSTALLMESSAGE)((ulong)(MessageTypeMask & messageType));
                switch (type)
                {
                    case INSTALLMESSAGE.INSTALLMESSAGE_FATALEXIT:
                    case INSTALLMESSAGE.INSTALLMESSAGE_ERROR:
                        installMessage = message;
                        return OK;

                    case INSTALLMESSAGE.INSTALLMESSAGE_WARNING:
                        installMessage = message;
                        return OK;

                    case INSTALLMESSAGE.INSTALLMESSAGE_USER:
                        return OK;

                    case INSTALLMESSAGE.INSTALLMESSAGE_INFO:
                        installMessage = message;
                        break;

                    case INSTALLMESSAGE.INSTALLMESSAGE_FILESINUSE:
                    case INSTALLMESSAGE.INSTALLMESSAGE_RESOLVESOURCE:
                        // Returning 0 leaves these messages to the installer, whose internal UI
                        // level still allows source resolution.
                        return 0;

                    case INSTALLMESSAGE.INSTALLMESSAGE_OUTOFDISKSPACE:
                        break;

                    case INSTALLMESSAGE.INSTALLMESSAGE_ACTIONSTART:
                        return OK;

                    case INSTALLMESSAGE.INSTALLMESSAGE_ACTIONDATA:
                        installAction = GetInstallAction(message);
                        // Refreshes the label sent with the current percentage even when no ticks
                        // have been added.
                        UpdateInstallProgress();
                        break;

                    case INSTALLMESSAGE.INSTALLMESSAGE_PROGRESS:
                        {
                            LOG.DebugFormat("INSTALLMESSAGE_PROGRESS={0}", message);
                            MsiProgressMessage progressMessage = new MsiProgressMessage(message);
                            // Field1 is the progress subtype: 0 resets the total to Field2 and
                            // clears progress, 1 stores a tick size, 2 adds Field2 ticks done, and
                            // 3 adds Field2 to the total. Other values, such as -1 from an
                            // unparsed message, change nothing.
                            switch (progressMessage.Field1)
                            {
                                case 0:
                                    installProgressMax = progressMessage.Field2;
                                    installProgress = 0;
                                    break;

                                case 1:
                                    installProgressTick = progressMessage.Field2;
                                    break;

                                case 2:
                                    installProgress = installProgress + progressMessage.Field2;
                                    break;

                                case 3:
                                    installProgressMax = installProgressMax + progressMessage.Field2;
                                    break;
                            }
                            UpdateInstallProgress();
                            break;
                        }
                    case INSTALLMESSAGE.INSTALLMESSAGE_COMMONDATA:
                        return OK;

                    case INSTALLMESSAGE.INSTALLMESSAGE_INITIALIZE:
                        return OK;

                    case INSTALLMESSAGE.INSTALLMESSAGE_TERMINATE:
                        return OK;

                    case INSTALLMESSAGE.INSTALLMESSAGE_SHOWDIALOG:
                        return OK;

                    // Unknown types return 0 so the installer handles them itself.
                    default:
                        return 0;
                }
                return OK;
            }
            catch (Exception e)
            {
                LOG.Error("Error occurred during installation.", e);
            }
            // An exception inside the handler is logged and the message reported as unhandled,
            // instead of escaping into native code.
            return 0;
        }
        
        /// <summary>
        /// Example: 2,500 of 10,000 ticks gives 25; 0 of 0 gives NaN and reports 0; ticks with a
        /// zero total give infinity and report 100.
        /// </summary>
        private void UpdateInstallProgress()
        {
            double progress = ((double)installProgress / installProgressMax) * 100d;
            LOG.DebugFormat("installProgress={0} installProgressMax={1} progress={2}", installProgress, installProgressMax, progress);
            if (progress > 100)
                progress = 100;
            else if (double.IsNaN(progress))
                progress = 0;
            NotifyInstallProgressChanged(InstallPhase.Installing, progress, installAction);            
        }
        
        /// <summary>
        /// Maps an ACTIONDATA message to a short label by its prefix; an empty message keeps the
        /// current label and an unrecognized one becomes Working.
        /// </summary>
        private string GetInstallAction(string value)
        {
            string action = installAction;
            if (!string.IsNullOrEmpty(value))
            {
                action = "Working";
                if (value.StartsWith("File:"))
                {
                    action = "Copying files";
                }
                else if (value.StartsWith("Folder:"))
                {
                    action = "Creating folders";
                }
                else if (value.StartsWith("Service:"))
                {
                    // Drops the 8-character Service: prefix and keeps the rest, so "Service: X"
                    // yields " X" with its leading space.
                    action = value.Substring(8);
                }
                else if (value.StartsWith("Shortcut:"))
                {
                    action = "Creating shortcuts";
                }
                else if (value.StartsWith("Key:"))
                {
                    action = "Updating registry";
                }
                else if (value.StartsWith("Feature:"))
                {
                    action = "Installing features";
                }
                else if (value.StartsWith("Updating component registration"))
                {
                    action = value;
                }
                else if (value.StartsWith("Registering product"))
                {
                    action = value;
                }
            }
            return action;
        }

        /// <summary>
        /// Matches the native handler signature: it receives the context, message type and text,
        /// and returns the handler's result.
        /// </summary>
        public delegate int MsiUiCallbackDelegate(IntPtr context, uint iMessageType, [MarshalAs(UnmanagedType.LPTStr)] string message);

        /// <summary>
        /// Parses an installer progress message of numbered fields into Field1 to Field4; "1: 2 2:
        /// 5000 3: 0 " gives 2, 5000 and 0, with Field4 = -1.
        /// </summary>
        private class MsiProgressMessage
        {
            private int field1;
            private int field2;
            private int field3;
            private int field4;

            public MsiProgressMessage(string message)
            {
                // A null or empty message yields -1 in every field.
                if(string.IsNullOrEmpty(message))
                {
                    field1 = -1;
                    field2 = -1;
                    field3 = -1;
                    field4 = -1;
                    return;
                }
                try
                {
                    List<string> fields = new List<string>();
                    // Matches a digit, colon, whitespace, digits and one more whitespace, so a
                    // field is captured only when whitespace follows its number; the text after ":
                    // " is the number.
                    var rx = new Regex(@"\d:\s\d+\s");
                    foreach (Match match in rx.Matches(message))
                    {
                        if (!string.IsNullOrEmpty(match.Value))
                            fields.Add(match.Value.Substring(match.Value.IndexOf(":")+2).Trim());
                    }
                    
                    // Missing fields become -1; if int.Parse fails on one, the catch leaves that
                    // field and the later ones at 0.
                    this.field1 = fields.Count > 0 ? int.Parse(fields[0]) : -1;
                    this.field2 = fields.Count > 1 ? int.Parse(fields[1]) : -1;
                    this.field3 = fields.Count > 2 ? int.Parse(fields[2]) : -1;
                    this.field4 = fields.Count > 3 ? int.Parse(fields[3]) : -1;
                }
                catch
                {
                }

            }

            public int Field1
            {
                get
                {
                    return this.field1;
                }
            }

            public int Field2
            {
                get
                {
                    return this.field2;
                }
            }

            public int Field3
            {
                get
                {
                    return this.field3;
                }
            }

            public int Field4
            {
                get
                {
                    return this.field4;
                }
            }
        }
    }

}
