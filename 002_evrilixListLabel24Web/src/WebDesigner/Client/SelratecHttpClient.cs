using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

namespace evrilix.ListLabel24.Web.WebDesigner.Client
{
    /// <summary>
    /// The HTTP client of the web designer's client side: it calls the server's designer controller
    /// for one designer instance. A request path is made of URL segments: the server address
    /// (ConnectionIp), the controller name, the action and its arguments; a call that starts with the
    /// action gets ConnectionIp and ControllerName put in front.
    /// </summary>
    public class SelratecHttpClient
    {
        private static readonly HttpClient _http = new HttpClient();

        /// <summary>The server's base address, e.g. "http://127.0.0.1:5000/WebDesigner/".</summary>
        public string ConnectionIp { get; set; }

        /// <summary>The designer controller's name, e.g. "WebDesigner/".</summary>
        public string ControllerName { get; set; }

        /// <summary>The id of the designer instance on the server.</summary>
        public Guid DesignerInstanceID { get; set; }

        public SelratecHttpResponse Get(params string[] segments)
        {
            return Send(new HttpRequestMessage(HttpMethod.Get, BuildUrl(segments)));
        }

        public SelratecHttpResponse PostAsJson(object value, params string[] segments)
        {
            return Send(new HttpRequestMessage(HttpMethod.Post, BuildUrl(segments))
            {
                Content = new StringContent(JsonConvert.SerializeObject(value), Encoding.UTF8, "application/json")
            });
        }

        private string BuildUrl(string[] segments)
        {
            if (segments.Length < 2 || segments[0] != ConnectionIp || segments[1] != ControllerName)
                segments = new[] { ConnectionIp, ControllerName }.Concat(segments).ToArray();
            var url = new StringBuilder(segments[0].TrimEnd('/'));
            url.Append('/').Append(segments[1].Trim('/'));
            foreach (string segment in segments.Skip(2))
                url.Append('/').Append(Uri.EscapeDataString(segment ?? string.Empty));
            return url.ToString();
        }

        private static SelratecHttpResponse Send(HttpRequestMessage request)
        {
            using (request)
            using (var response = _http.SendAsync(request).GetAwaiter().GetResult())
            {
                string body = response.Content == null ? null : response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                return new SelratecHttpResponse(response.StatusCode, response.ReasonPhrase, body);
            }
        }
    }

    /// <summary>A server's answer: the status and the body as text.</summary>
    public class SelratecHttpResponse
    {
        internal SelratecHttpResponse(HttpStatusCode statusCode, string reasonPhrase, string result)
        {
            StatusCode = statusCode;
            ReasonPhrase = reasonPhrase;
            Result = result;
        }

        public HttpStatusCode StatusCode { get; }
        public bool Success => (int)StatusCode >= 200 && (int)StatusCode < 300;
        public string ReasonPhrase { get; }

        /// <summary>The body as text.</summary>
        public string Result { get; }

        public T ReadFromJson<T>()
        {
            return JsonConvert.DeserializeObject<T>(Result);
        }

        /// <summary>The body, or the reason phrase for an answer without a body, converted to T.</summary>
        public T ReadAs<T>()
        {
            string text = string.IsNullOrEmpty(Result) ? ReasonPhrase : Result;
            return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
