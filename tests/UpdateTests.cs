/*
 * Tests update checking, downloading and installing against an HttpListener on a free loopback
 * port. That server serves a metadata XML and package bytes from an in-memory map on a background
 * thread. The constructor picks the port, fills in the base URL in the metadata, starts the server
 * and redirects the results folder, where downloads land. Dispose closes the listener, which ends
 * the serving loop through one of the caught exceptions. Tests drive either the Update command or
 * ProductUpdater and ProductMetadata directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Melretro.BelreTor.Common;
using Melretro.BelreTor.Common.Update;
using Xunit;

namespace Melretro.BelreTor.Tests
{
    /// <summary>Update against an update server on 127.0.0.1 (metadata XML and package), downloading into a temp folder.</summary>
    public class UpdateTests : IDisposable
    {
        /// <summary>
        /// {0} becomes the base URL. Product 7 and product 12 both point into files/. Product 12
        /// repeats note three times to exercise numbered keys.
        /// </summary>
        private const string MetadataXml = @"<?xml version=""1.0"" encoding=""utf-8""?>
<sqltoolbox baseurl=""{0}"" purchaseurl=""{0}buy"">
  <appdata productid=""7"">
    <productname value=""Other product""/>
    <version value=""3.0.0.0""/>
    <downloadurl-x86 value=""files/other.msi""/>
  </appdata>
  <appdata productid=""12"">
    <productname value=""SQL doctor 6""/>
    <version value=""6.2.1.0""/>
    <downloadurl-x86 value=""files/package.msi""/>
    <note value=""first""/>
    <note value=""second""/>
    <note value=""third""/>
  </appdata>
  <license>Terms of use.</license>
</sqltoolbox>";

        private readonly HttpListener _server = new HttpListener();
        /// <summary>
        /// Keys are absolute URL paths such as "/files/package.msi", and each request is looked up
        /// by that key.
        /// </summary>
        private readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>();
        private readonly string _baseUrl;
        private readonly string _results = Path.Combine(Path.GetTempPath(), "update-test-" + Guid.NewGuid().ToString("N"));
        private readonly string _oldResults = CommonSettings.Default.AnalysisResultsFolder;
        /// <summary>
        /// Both msi paths serve these same 300000 bytes. They are filled from Random(5), so every
        /// run gets the same content.
        /// </summary>
        private readonly byte[] _package = new byte[300000];

        public UpdateTests()
        {
            // Port 0 makes the OS choose a free port, which is read back and released for
            // HttpListener to claim.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            _baseUrl = string.Format("http://127.0.0.1:{0}/", ((IPEndPoint)free.LocalEndpoint).Port);
            free.Stop();
            new Random(5).NextBytes(_package);
            _files["/metadata.xml"] = Encoding.UTF8.GetBytes(string.Format(MetadataXml, _baseUrl));
            _files["/files/package.msi"] = _package;
            _files["/files/other.msi"] = _package;
            // HttpListener prefixes must end in "/", which the base URL does.
            _server.Prefixes.Add(_baseUrl);
            _server.Start();
            // A background thread does not keep the test process alive after the tests finish.
            new Thread(Serve) { IsBackground = true }.Start();
            CommonSettings.Default.AnalysisResultsFolder = _results;
        }

        public void Dispose()
        {
            _server.Close();
            CommonSettings.Default.AnalysisResultsFolder = _oldResults;
            if (Directory.Exists(_results))
                Directory.Delete(_results, true);
        }

        /// <summary>
        /// Requests are served one at a time. A path not in _files gets a 404 with an empty body.
        /// </summary>
        private void Serve()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = _server.GetContext();
                    if (_files.TryGetValue(context.Request.Url.AbsolutePath, out byte[] body))
                    {
                        // The other product's package is sent chunked, without a length.
                        if (context.Request.Url.AbsolutePath == "/files/other.msi")
                            context.Response.SendChunked = true;
                        else
                            context.Response.ContentLength64 = body.Length;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                    // Closing the response completes it, so the client's read can finish.
                    context.Response.Close();
                }
            }
            catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
            {
            }
        }

        [Fact]
        public void UpdateChecksThenDownloadsAndInstallsTheNamedProduct()
        {
            // "SQL doctor" selects the entry named "SQL doctor 6" (product 12), and --check only
            // reports the versions.
            var check = StartTests.Run("Update", "--metadataurl", _baseUrl + "metadata.xml", "--productname", "SQL doctor", "--check");
            Assert.Equal(0, check.Code);
            Assert.Contains("Version offered: 6.2.1.0, running: 1.0.0.0", check.Out);

            // The install writes this file beside the test binaries. The finally block deletes it
            // so a rerun starts clean.
            string installed = Path.Combine(AppContext.BaseDirectory, "Melretro SQL doctor.msi");
            try
            {
                var run = StartTests.Run("Update", "--metadataurl", _baseUrl + "metadata.xml", "--productname", "SQL doctor");
                Assert.Equal(0, run.Code);
                // Each progress report is one line of phase, percent and optional text. The first
                // line shows Downloading at 0%, and the last two show the install.
                string[] lines = run.Out.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal("Downloading 0% ", lines[0]);
                Assert.Contains("DownloadComplete 100% ", lines);
                Assert.Equal("Installing 100% Copying files", lines[lines.Length - 2]);
                Assert.Equal("InstallComplete 100% ", lines[lines.Length - 1]);
                // The download kept in the results folder and the installed copy must both equal
                // the served bytes.
                Assert.Equal(_package, File.ReadAllBytes(Path.Combine(_results, "Melretro SQL doctor.msi")));
                Assert.Equal(_package, File.ReadAllBytes(installed));
            }
            finally
            {
                File.Delete(installed);
            }
        }

        /// <summary>
        /// The handler is attached before Download, so every phase change is recorded. The callers
        /// read Phase right afterwards, relying on Download having finished by then.
        /// </summary>
        private ProductUpdater Download(string metadataPath, string productName, List<InstallProgressEventArgs> events)
        {
            ProductUpdater updater = new ProductUpdater();
            updater.InstallProgressChanged += (s, e) => events.Add(e);
            updater.Downloader.MetadataUrl = _baseUrl + metadataPath;
            updater.Downloader.ProductName = productName;
            updater.Downloader.Download();
            return updater;
        }

        [Fact]
        public void APackageSentChunkedDownloadsWhole()
        {
            List<InstallProgressEventArgs> events = new List<InstallProgressEventArgs>();
            // Served chunked, this package carries no Content-Length, yet it must arrive whole,
            // and every reported percent must stay within 0–100.
            ProductUpdater updater = Download("metadata.xml", "Other product", events);

            Assert.Equal(InstallPhase.DownloadComplete, updater.Downloader.Phase);
            Assert.Equal(_package, File.ReadAllBytes(updater.Downloader.LocalMsiFilename));
            Assert.All(events, e => Assert.InRange(e.PercentComplete, 0, 100));
        }

        [Fact]
        public void MetadataKeysCarryTheProductIdAndNumberRepeatedElements()
        {
            ProductMetadata metadata = new ProductMetadata();
            // Parsing a string directly needs no server.
            metadata.ProcessMetadata(string.Format(MetadataXml, "http://host/"));

            Assert.Equal("http://host/", metadata.BaseURL);
            Assert.Equal("http://host/buy", metadata.PurchaseURL);
            Assert.Equal("Terms of use.", metadata.EulaText);
            Assert.Equal("3.0.0.0", metadata["appdata.version", "7"]);
            Assert.Equal("6.2.1.0", metadata["appdata.version", "12"]);
            // Count 6 is the number of child elements of product 12: productname, version,
            // downloadurl-x86 and three notes.
            Assert.Equal("6", metadata["appdata.count", "12"]);
            // Repeated elements get the product id plus ord1, ord2, ord3 in document order. The
            // unnumbered key gives an empty string.
            Assert.Equal("first", metadata["appdata.note.12.ord1"]);
            Assert.Equal("second", metadata["appdata.note.12.ord2"]);
            Assert.Equal("third", metadata["appdata.note.12.ord3"]);
            Assert.Equal(string.Empty, metadata["appdata.note.12"]);
        }

        [Fact]
        public void MetadataUrlAnswering404EndsInErrorWithTheExceptionKept()
        {
            List<InstallProgressEventArgs> events = new List<InstallProgressEventArgs>();
            // missing.xml is not served, so the metadata request gets a 404.
            ProductUpdater updater = Download("missing.xml", "SQL doctor", events);

            Assert.Equal(InstallPhase.Error, updater.Downloader.Phase);
            Assert.Equal(new[] { InstallPhase.Downloading, InstallPhase.Error }, events.Select(e => e.Phase));
            // The failure is kept as an ApplicationException wrapping the WebException, whose
            // response still carries the 404 status.
            WebException cause = Assert.IsType<WebException>(Assert.IsType<ApplicationException>(updater.Downloader.InstallException).InnerException);
            Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)cause.Response).StatusCode);
            // Install after a failed download throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => updater.Install(IntPtr.Zero));
        }
    }
}
