/*
 * Fetches a product metadata XML document, finds the configured product in it and downloads that
 * product's installer package to a local folder, reporting progress through the owning
 * ProductUpdater. Download drives the flow. It sets a busy flag and calls LoadMetadata, which
 * fetches the XML with GetMetadataFromServer, parses it into a fresh ProductMetadata and resolves
 * the product id. Download then streams the package to disk. ServerVersion and Download read the
 * metadata and product id that LoadMetadata writes, so MetadataUrl and ProductName must be set
 * first. Download does not throw on failure; it ends in Phase Error with the exception kept in
 * InstallException.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Melretro.BelreTor.Common.Helper;
using Microsoft.Win32;
using BBS.TracerX;
using Melretro.BelreTor.Common.Helpers;

#endregion

namespace Melretro.BelreTor.Common.Update
{
    public class ProductDownloader
    {
        private static readonly Logger LOG = Logger.GetLogger("ProductDownloader");

        /// <summary>
        /// Set while a download runs so a second Download call returns at once; read and written
        /// only under _downloadingObjectLock.
        /// </summary>
        private bool _downloading;
        /// <summary>
        /// Passed to both web requests this class makes, for metadata and for the package.
        /// </summary>
        private ICredentialDialog _credentialDialog;
        private ProductUpdater _updater;
        /// <summary>
        /// Replaced on each LoadMetadata call; written under _metadataLock together with productId.
        /// </summary>
        private ProductMetadata metadata;
        /// <summary>
        /// Trailing segment of the matched product-name key, appended to every per-product metadata
        /// lookup; unset until LoadMetadata finds the product.
        /// </summary>
        private string productId;
        /// <summary>
        /// Full path of the downloaded package, set by Download and read by ProductUpdater.Install
        /// through LocalMsiFilename.
        /// </summary>
        private string localFileName;

        private readonly object _metadataLock = new object();
        private readonly object _downloadingObjectLock = new object();

        /// <summary>
        /// Gets or sets the URL containing the metadata.
        /// </summary>
        /// <value><para>The URL.</para></value>
        public string MetadataUrl
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the product Name.
        /// </summary>
        /// <value>Product name.</value>
        public string ProductName
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductDownloader"/> class.
        /// </summary>
        public ProductDownloader(ProductUpdater updater)
        {
            _updater = updater;
            LoadSettings();
        }

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether downloading.
        /// </summary>
        /// <value>
        /// <c>true</c> if downloading; otherwise, <c>false</c>.
        /// </value>
        public bool Downloading
        {
            get
            {
                bool downloading;
                lock (_downloadingObjectLock)
                {
                    downloading = _downloading;
                }
                return downloading;
            }
        }

        internal ICredentialDialog CredentialDialog
        {
            private get
            {
                return _credentialDialog;
            }

            set
            {
                _credentialDialog = value;
            }
        }

        /// <summary>
        /// Last phase reached by Download; ProductUpdater.Install also sets it and refuses to run
        /// while it is Error.
        /// </summary>
        public InstallPhase Phase
        {
            get;
            set;
        }

        public string LocalMsiFilename
        {
            get
            {
                return localFileName;
            }
        }

        public Exception InstallException
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the server version.
        /// </summary>
        public Version ServerVersion
        {
            get
            {
                if (!string.IsNullOrEmpty(productId))
                {
                    lock (_metadataLock)
                    {
                        var serverVersion = metadata["appdata.version", productId];
                        if (!string.IsNullOrEmpty(serverVersion))
                            return new Version(serverVersion);
                    }
                }
                return new Version("0.0.0.0");

            }
        }
        #endregion

        #region Public Methods

        internal void LoadMetadata()
        {
            // The whole load runs under _metadataLock, so ServerVersion never reads a half-built
            // metadata object.
            lock (_metadataLock)
            {
                // Records how far loading got so the catch block can choose a message: 0 covers
                // fetching, 1 parsing the XML, 2 finding the product and 3 taking its id.
                int previousStep = 0;
                try
                {
                    // A fresh object on each call, so values from an earlier document never
                    // survive; if fetching fails the metadata stays empty.
                    this.metadata = new ProductMetadata();
                    string metadata = GetMetadataFromServer();
                    // An empty response, such as one from a non-OK status, leaves productId as it
                    // was and raises no error.
                    if (!string.IsNullOrEmpty(metadata))
                    {
                        previousStep = 1;
                        this.metadata.ProcessMetadata(metadata);
                        previousStep = 2;
                      // Takes the first entry whose key starts with appdata.productname. and whose
                      // value starts with ProductName; First throws when none matches, which lands
                      // in the step 2 message.
                      KeyValuePair<string, string> product = this.metadata.Metadata.First(kvp => kvp.Key.StartsWith("appdata.productname.") && kvp.Value.StartsWith(ProductName));
                        string[] productNameKeyParts = product.Key.Split('.');
                        previousStep = 3;
                        // For a key such as appdata.productname.7 the id is 7, the productid
                        // suffix ProductMetadata appends to every key built from that appdata
                        // element.
                        productId = productNameKeyParts.Last();
                    }
                }
                catch (Exception ex)
                {
                    LOG.DebugFormat("Unable to find product '{0}' (step {1}) in the metadata document: {2}", ProductName, previousStep, ex);
                    string exM = string.Empty;
                    switch (previousStep)
                    {
                        case 0:
                            exM = "Unable to download product information from the Melretro download site";
                            break;
                        case 1:
                            exM = "Unable to process information from the Melretro download site";
                            break;
                        case 2:
                        case 3:
                            exM = "Unable to locate SQL doctor information in the product information file";
                            break;
                    }

                    if (string.IsNullOrEmpty(exM))
                        throw;
                    // Wraps the original exception so the cause stays available as InnerException.
                    throw new ApplicationException(exM, ex);
                }
            }
        }

        public void Download()
        {
            // Checking and setting the flag inside one lock makes overlapping calls return instead
            // of downloading the same file twice.
            lock (_downloadingObjectLock)
            {
                if (_downloading)
                    return;
                _downloading = true;
            }

            string sourceFile = string.Empty;
            string localFile = string.Empty;
            string tempFile = string.Empty;
            long fileSize = 0;
            long bufferSize = 0;
            long totalBytesRead = 0;

            try
            {
                Phase = InstallPhase.Downloading;
                NotifyInstallProgressChanged(InstallPhase.Downloading, 0);
                // Metadata is reloaded on every download, so the URL reflects the server at that
                // moment.
                LoadMetadata();
                // Looks up appdata.downloadurl-x86.<productId>; the document's baseurl is prefixed
                // only when a value is found.
                sourceFile = metadata["appdata.downloadurl-x86", productId];
                if (!string.IsNullOrEmpty(sourceFile))
                    sourceFile = metadata.BaseURL + sourceFile;

                string localFolder = Melretro.BelreTor.Common.CommonSettings.Default.GetAnalysisResultsFolder();
                if (!Directory.Exists(localFolder))
                    Directory.CreateDirectory(localFolder);
                // A fixed file name, so each download replaces the previous package.
                localFileName = Path.Combine(localFolder, "Melretro SQL doctor.msi");
                LOG.InfoFormat("Staring download from {0} to {1}", sourceFile, localFileName);

                HttpWebRequest request = WebBrowserHelper.MakeWebRequest(sourceFile, _credentialDialog);
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                fileSize = response.ContentLength;
                // The buffer equals the content length when it is known and under 1 MiB, else 1
                // MiB. For example, 300,000 bytes gives a 300,000-byte buffer, while 5,000,000
                // bytes or an unknown length (-1) gives 1,048,576.
                bufferSize = fileSize >= 0 && fileSize < 1024 * 1024 ? fileSize : 1024 * 1024;
                totalBytesRead = 0;
                LOG.InfoFormat("Downloading {0} bytes", fileSize);
                using (Stream responseStream = response.GetResponseStream())
                {
                    using (Stream downloadStream = new FileStream(localFileName, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        int bytesRead = 0;
                        // With a zero content length the buffer is empty, Read returns 0 and an
                        // empty file is written.
                        byte[] buffer = new byte[bufferSize];
                        while ((bytesRead = responseStream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            totalBytesRead += bytesRead;
                            downloadStream.Write(buffer, 0, bytesRead);
                            // Example: 524,288 of 2,097,152 bytes gives 25; an unknown length
                            // reports 0 throughout.
                            double percentComplete = fileSize > 0 ? ((double)totalBytesRead) / fileSize * 100 : 0;
                            NotifyInstallProgressChanged(Phase, percentComplete);
                        }
                        downloadStream.Close();
                    }
                    responseStream.Close();
                }
                LOG.InfoFormat("Downloaded {0} of {1} bytes", totalBytesRead, fileSize);

                Phase = InstallPhase.DownloadComplete;
                NotifyInstallProgressChanged(InstallPhase.DownloadComplete, 100);
            }
            catch (Exception ex)
            {
                // Swallowing the exception here means callers learn of a failure only through
                // Phase, InstallException and the Error notification.
                LOG.ErrorFormat("Failed to load MSI at {0}.  Reason: {1}", sourceFile, ex.Message);
                InstallException = ex;
                Phase = InstallPhase.Error;
                NotifyInstallProgressChanged(InstallPhase.Error, 100);
            }
            // Cleared after the try/catch, which catches every Exception, so a failed download can
            // be started again.
            lock (_downloadingObjectLock)
            {
                _downloading = false;
            }
        }

        /// <summary>
        /// Forwards to the owning updater with an empty message; without an updater the progress is
        /// dropped.
        /// </summary>
        internal void NotifyInstallProgressChanged(InstallPhase phase, double percentComplete)
        {
            if (_updater != null)
                _updater.NotifyInstallProgressChanged(phase, percentComplete, string.Empty);
        }

        /// <summary>
        /// Returns the whole response body as text, or an empty string for a non-OK status;
        /// exceptions from the request propagate to LoadMetadata, where they count as step 0.
        /// </summary>
        private string GetMetadataFromServer()
        {
            string metadata = string.Empty;
            using (LOG.InfoCall("GetMetadataFromServer"))
            {
                HttpWebRequest request = WebBrowserHelper.MakeWebRequest(MetadataUrl, _credentialDialog);
                HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse();
                HttpStatusCode status = webResponse.StatusCode;
                if (status != HttpStatusCode.OK)
                {
                    LOG.DebugFormat("Received HTTP status code of {0} when getting {1}.", status, MetadataUrl);
                    webResponse.Close();
                    metadata = string.Empty;
                }
                else
                {
                    // Reads in 1,024-character chunks until the reader returns 0, then joins them
                    // into one string.
                    char[] buffer = new char[1024];
                    int read = 0;
                    StringBuilder sb = new StringBuilder();
                    using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
                    {
                        while ((read = reader.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            string s = new string(buffer, 0, read);
                            sb.Append(s);
                        }
                    }
                    metadata = sb.ToString();
                }
            }
            return metadata;
        }

        #endregion

        public void LoadSettings()
        {

        }
    }
}
