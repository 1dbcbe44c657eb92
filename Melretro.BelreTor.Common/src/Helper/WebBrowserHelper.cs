using System.Net;
using Melretro.BelreTor.Common.Helpers;

namespace Melretro.BelreTor.Common.Helper
{
    public static class WebBrowserHelper
    {
        /// <summary>
        /// Creates an HTTP request for the URL through the system proxy with the user's default
        /// credentials. No credential dialog exists here, so the dialog is not shown.
        /// </summary>
        public static HttpWebRequest MakeWebRequest(string url, ICredentialDialog credentialDialog)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.UseDefaultCredentials = true;
            return request;
        }
    }
}
