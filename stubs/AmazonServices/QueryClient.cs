// Stands in for the request pipeline of the AWS SDK for .NET (AWSSDK.Core) as the RDS and CloudWatch
// stand-ins use it: one call of an AWS Query API is a form-encoded POST, signed with Signature Version 4,
// to AWS_ENDPOINT_URL when set, else to the service's regional endpoint; the XML answer is returned, and
// an error answer is thrown as an AmazonServiceException carrying the error's code and message.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Amazon.Runtime;

namespace Amazon
{
    internal class QueryClient
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly string _accessKey;
        private readonly string _secretKey;
        private readonly string _region;
        private readonly string _service;
        private readonly string _version;
        private readonly Uri _endpoint;

        /// <summary>
        /// A client for one service ("rds", "monitoring") and API version; without a region it cannot sign or find its endpoint.
        /// </summary>
        internal QueryClient(string accessKey, string secretKey, RegionEndpoint region, string service, string version)
        {
            if (region == null)
                throw new AmazonClientException("No RegionEndpoint or ServiceURL configured");
            _accessKey = accessKey;
            _secretKey = secretKey;
            _region = region.SystemName;
            _service = service;
            _version = version;
            string url = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL");
            _endpoint = new Uri(string.IsNullOrEmpty(url) ? "https://" + service + "." + _region + ".amazonaws.com/" : url);
        }

        /// <summary>
        /// Posts the action with its parameters (null values left out) and returns the answer's root element.
        /// </summary>
        internal XElement Call(string action, IEnumerable<KeyValuePair<string, string>> parameters)
        {
            var form = new[] { KeyValuePair.Create("Action", action), KeyValuePair.Create("Version", _version) }
                .Concat(parameters.Where(p => p.Value != null));
            string body = string.Join("&", form.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
            const string contentType = "application/x-www-form-urlencoded; charset=utf-8";
            DateTime now = DateTime.UtcNow;
            string amzDate = now.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture);
            string date = amzDate.Substring(0, 8);
            string host = _endpoint.Authority;

            // Signature Version 4: canonical request, string to sign, key derived from the secret, date, region and service.
            const string signedHeaders = "content-type;host;x-amz-date";
            string canonical = "POST\n" + _endpoint.AbsolutePath + "\n\ncontent-type:" + contentType + "\nhost:" + host
                + "\nx-amz-date:" + amzDate + "\n\n" + signedHeaders + "\n" + Hex(SHA256.HashData(Encoding.UTF8.GetBytes(body)));
            string scope = date + "/" + _region + "/" + _service + "/aws4_request";
            string toSign = "AWS4-HMAC-SHA256\n" + amzDate + "\n" + scope + "\n" + Hex(SHA256.HashData(Encoding.UTF8.GetBytes(canonical)));
            byte[] key = Encoding.UTF8.GetBytes("AWS4" + _secretKey);
            foreach (string part in new[] { date, _region, _service, "aws4_request" })
                key = HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(part));
            string signature = Hex(HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(toSign)));

            var request = new HttpRequestMessage(HttpMethod.Post, _endpoint)
            {
                Content = new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded")
            };
            request.Headers.Add("X-Amz-Date", amzDate);
            request.Headers.TryAddWithoutValidation("Authorization", "AWS4-HMAC-SHA256 Credential=" + _accessKey + "/" + scope
                + ", SignedHeaders=" + signedHeaders + ", Signature=" + signature);
            using (HttpResponseMessage response = Http.Send(request))
            {
                XElement root = XDocument.Load(response.Content.ReadAsStream()).Root;
                if (!response.IsSuccessStatusCode)
                {
                    XElement error = Descendant(root, "Error");
                    Enum.TryParse(Value(error, "Type"), out ErrorType type);
                    throw new AmazonServiceException(Value(error, "Message") ?? response.ReasonPhrase, type,
                        Value(error, "Code"), Value(root, "RequestId"), response.StatusCode);
                }
                return root;
            }
        }

        /// <summary>The first element below e (at any depth) with this local name, or null.</summary>
        internal static XElement Descendant(XElement e, string name)
        {
            return e?.Descendants().FirstOrDefault(x => x.Name.LocalName == name);
        }

        /// <summary>The text of e's child element with this local name, or null.</summary>
        internal static string Value(XElement e, string name)
        {
            return e?.Elements().FirstOrDefault(x => x.Name.LocalName == name)?.Value;
        }

        /// <summary>The children of the first element with this local name below e (a list such as DBInstances or Datapoints).</summary>
        internal static IEnumerable<XElement> List(XElement e, string name)
        {
            return Descendant(e, name)?.Elements() ?? Enumerable.Empty<XElement>();
        }

        private static string Hex(byte[] bytes)
        {
            return Convert.ToHexString(bytes).ToLowerInvariant();
        }
    }
}
