using System;
using System.IO;
using System.Net;
using System.Text;

namespace evrilix.ListLabel24.DataProviders
{
    /// <summary>A web client whose requests time out after a number of seconds.</summary>
    internal sealed class TimeoutWebClient : WebClient
    {
        private readonly int _timeoutSeconds;

        public TimeoutWebClient(int timeoutSeconds)
        {
            _timeoutSeconds = timeoutSeconds;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            if (request != null && _timeoutSeconds > 0)
                request.Timeout = _timeoutSeconds * 1000;
            return request;
        }
    }

    /// <summary>HTTP requests of the web based providers.</summary>
    internal static class WebHelper
    {
        /// <summary>
        /// Sends a GET request and returns a reader over the response (UTF-8); disposing the reader closes the
        /// response. Credentials are sent only when a user name is given.
        /// </summary>
        public static StreamReader DoWebRequest(string url, int timeoutSeconds, string username, string password, string domain)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            if (timeoutSeconds > 0)
                request.Timeout = timeoutSeconds * 1000;
            if (!string.IsNullOrEmpty(username))
                request.Credentials = new NetworkCredential(username, password ?? string.Empty, domain ?? string.Empty);

            WebResponse response = request.GetResponse();
            return new StreamReader(response.GetResponseStream(), Encoding.UTF8);
        }
    }
}
