/*
 * Serves the HTTP endpoints that a launched designer client calls back to, and builds the
 * custom-protocol URL that starts that client. BuildLaunchDesignerUrl packs the callback URLs for
 * GetClientConfig and GetFile, the resolved authentication mode and copies of the caller's auth
 * and session cookies into one launch string. Later requests carry an instance id that the shared
 * client manager resolves together with the current user, and most endpoints answer 410 Gone when
 * it resolves nothing. The client pulls its config once, fetches files, the project and the job
 * state, posts the edited project to Upload and reports a successful start, which
 * CheckDesignerIsStarted reads from a static receipt list for 30 seconds.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.Abstractions;

using evrilix.ListLabel24.Web;
using evrilix.ListLabel24.Web.WebDesigner;
using evrilix.ListLabel24.Web.WebDesigner.Server;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;


#pragma warning disable 1591

namespace evrilix.ListLabel24.Web.WebDesigner.Server
{
    // Backend controller to respond to requests in LlWeb24DesignerProvider.prototype._makeRequest,
    // requests are made via 'fetch' api. On any but the 'TryRequestUsingLauncher' operation, the
    // requests include a GUID which we use to find the 'server instance objects' that
    // represents the (browser client instance of WebDesigner/ClientDesigner.
    [AuthorizeIfRequired]
    public class WebDesignerHandlerController : ControllerBase
    {
        /// <summary>
        /// Taken from the static WebDesignerConfig in the constructor, so every controller instance
        /// and request works against the same manager and the same set of designer instances.
        /// </summary>
        private readonly IWebDesignerClientManager _clientManager;
        private readonly IHttpContextAccessor _httpContextAccessor = null;

        public WebDesignerHandlerController(IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
            _clientManager = WebDesignerConfig.ClientManager;

        }
        /// <summary>
        /// Static, so it only needs an HttpContext, not a controller. Both callback URLs are the
        /// server address plus the route prefix plus "/WebDesignerHandler/&lt;action&gt;/" plus the
        /// id, for example ".../WebDesignerHandler/GetClientConfig/&lt;id&gt;". The literal "{0}"
        /// in GetFileUrl is left in place for the client to fill with a file name. The language
        /// travels as its integer value.
        /// </summary>
        public static string BuildLaunchDesignerUrl(HttpContext httpContext, string designerInstanceID, LlLanguage language)
        {
            var launchInfo = new WebDesignerLaunchInfo()
            {
                Language = (int)language,
                GetConfigFileUrl = WebHelper.GetServerAddress(httpContext, true) + WebDesignerConfig.WebDesignerHandlerRoutePrefix + "/WebDesignerHandler/GetClientConfig/" + designerInstanceID,
                GetFileUrl = WebHelper.GetServerAddress(httpContext, true) + WebDesignerConfig.WebDesignerHandlerRoutePrefix + "/WebDesignerHandler/GetFile/" + designerInstanceID + "?fileName={0}"
            };

            // Cookies must be added before serializing, because they become part of the URL and so
            // count against the length limit checked below.
            IncludeAuthAndSessionCookiesInLauncherInfo(launchInfo, httpContext);
            string url = WebDesignerConfig.WEBDESIGNER_CUSTOM_PROTOCOL + launchInfo.SerializeAsUriComponent();
            // The whole serialized string, cookie values included, must fit in 2047 characters; a
            // long authentication cookie alone can push it over and make this throw.
            if (url.Length > 2047)
            {
                throw new InvalidOperationException("Cannot create the Web Designer launch URL, because the length of the launcher data exceeds 2047 chars (maximum length for command line arguments)");
            }
            return url;
        }

        /// <summary>
        /// Resolves the effective authentication mode, copies the matching cookie from the current
        /// request, and adds the session cookie when session state is enabled. Throws
        /// InvalidOperationException for an unauthenticated request under any mode but None, for an
        /// unrecognized identity under Automatic, for CustomCookie without a configured name, and
        /// for an auth cookie missing from the request.
        /// </summary>
        private static void IncludeAuthAndSessionCookiesInLauncherInfo(WebDesignerLaunchInfo launchInfo, HttpContext httpContext)
        {
            var cookiesList = new List<WebDesignerLaunchCookie>();

            // Starts as the configured mode; Automatic is replaced below by a concrete mode, so
            // the launcher never receives Automatic.
            launchInfo.AuthMode = WebDesignerConfig.AuthenticationMode;

            if(launchInfo.AuthMode != WebDesignerAuthenticationModes.None && ! httpContext.User.Identity.IsAuthenticated)
            {
                throw new InvalidOperationException("Cannot start the Web Designer from this request: The request is not authenticated, but WebDesignerConfig.AuthenticationMode is not 'None'");
            }

            if (WebDesignerConfig.AuthenticationMode == WebDesignerAuthenticationModes.Automatic)
            {
                // Order matters: in .NET WindowsIdentity derives from ClaimsIdentity, so the Windows
                // test comes first.
                if (httpContext.User.Identity is System.Security.Principal.WindowsIdentity)
                {
                    launchInfo.AuthMode = WebDesignerAuthenticationModes.Windows;
                }
                else if (httpContext.User.Identity is System.Security.Claims.ClaimsIdentity)
                {
                    launchInfo.AuthMode = WebDesignerAuthenticationModes.Forms;
                }
                else if (httpContext.Request.Cookies.ContainsKey(".AspNetCore.ApplicationCookie"))
                {
                    launchInfo.AuthMode = WebDesignerAuthenticationModes.AspNetIdentityOrOWIN;
                }
                else
                {
                    throw new InvalidOperationException("Cannot start the Web Designer from this request: The current user uses a authentication mechanism which is not supported with WebDesignerAuthenticationModes.Automatic");
                }
            }

            string authCookieName = null;
            // Windows and None match no case, leave the name null and so transfer no
            // authentication cookie.
            switch (launchInfo.AuthMode)
            {
                case WebDesignerAuthenticationModes.Forms:
                    authCookieName = ".AspNetCore.Cookies";
                    break;
                case WebDesignerAuthenticationModes.AspNetIdentityOrOWIN:
                    authCookieName = ".AspNetCore.ApplicationCookie";
                    break;
                case WebDesignerAuthenticationModes.CustomCookie:
                    if (string.IsNullOrEmpty(WebDesignerConfig.AuthenticationCustomCookieName))
                    {
                        throw new InvalidOperationException("The authentication mode is set to 'CustomCookie', however the required property WebDesignerConfig.AuthenticationCustomCookieName has not been set.");
                    }
                    authCookieName = WebDesignerConfig.AuthenticationCustomCookieName;
                    break;
            }

            if (authCookieName != null)
            {
                // The cookie collection gives null for a name the request does not carry, which is
                // what the check below relies on.
                string cookieValue = httpContext.Request.Cookies[authCookieName];
                if (cookieValue == null)
                {
                    throw new InvalidOperationException(string.Format("Tried to use authentication cookie '{0}' for the Web Designer, however that cookie it not present in the current request.", authCookieName));
                }
                // Path "/" makes the copied auth cookie apply to the whole site on the client
                // side.
                cookiesList.Add(new WebDesignerLaunchCookie()
                {
                    CookieName = authCookieName,
                    CookieValue = cookieValue,
                    CookiePath = "/"
                });
            }

            // if session state is enabled for the Web Designer, transfer the session state cookie
            if (WebDesignerConfig.EnableSessionState)
            {
                string sessionCookieName = "ASP.NET_SessionId";
                string sessionCookieValue = httpContext.Request.Cookies[sessionCookieName];

                // A missing session cookie is not an error, unlike a missing auth cookie. When
                // present it is scoped to the application path rather than "/".
                if (sessionCookieValue != null)
                {
                    // ASP.NET won't return a cookie from Request.Cookies if it hasn't been set yet.
                    // If the client makes only one request, it may not have time to set the session cookie,
                    // in which case we don't need to transfer it in advance.
                    cookiesList.Add(new WebDesignerLaunchCookie()
                    {
                        CookieName = sessionCookieName,
                        CookieValue = sessionCookieValue,
                        CookiePath = httpContext.Request.GetApplicationPath()
                    });
                }
            }

            // CookiesToSet is assigned only when at least one cookie was collected.
            if (cookiesList.Count > 0)
            {
                launchInfo.CookiesToSet = cookiesList.ToArray();
            }
        }

        // Store the GUIDs of clients which signaled successful loading of the designer, so the server
        // program can ask it and act accordingly.
        private static readonly List<Tuple<string, DateTime>> _clientReceipts = new List<Tuple<string, DateTime>>();


        [HttpGet, TraceInWebDesignerLog]
        public HttpResponseMessage GetClientConfig(string id)
        {
            // Lookup needs both the id and the current user.
            IWebDesignerInstance instance = _clientManager.GetClientInstance(id, User);
            if (instance == null || instance.ClientConfigData == null)
            {
                return new HttpResponseMessage(HttpStatusCode.Gone);
            }
            var clientConfig = instance.ClientConfigData;
            // The config is handed out exactly once: clearing it makes a second request for the
            // same id answer 410 Gone.
            instance.ClientConfigData = null;

            return new HttpResponseMessage()
            {
                Content = new StringContent(clientConfig)
            };
        }

        // GetFile(string)
        [HttpGet, TraceInWebDesignerLog]
        public HttpResponseMessage GetFile(string id, string fileName)
        {
            IWebDesignerInstance instance = _clientManager.GetClientInstance(id, User);
            if (instance == null || instance.FilePath == null)
            {
                return new HttpResponseMessage(HttpStatusCode.Gone);
            }
            // fileName is the key into the instance's FilePath mapping; the mapped file is read
            // fully into memory and returned as base64 text, not as a binary stream.
            var base64 = Convert.ToBase64String(System.IO.File.ReadAllBytes(instance.FilePath[fileName]));

            return new HttpResponseMessage()
            {
                Content = new StringContent(base64)
            };
        }

        // GetJobState(string)
        [HttpGet]
        public HttpResponseMessage GetJobState(string id)
        {
            IWebDesignerInstance instance = _clientManager.GetClientInstance(id, User);
            // 410 also covers an instance whose job state file has not been written yet.
            if (instance == null || !System.IO.File.Exists(instance.SavedJobStateFile))
            {
                return new HttpResponseMessage(HttpStatusCode.Gone);
            }

            var result = new HttpResponseMessage();
            // The file is streamed instead of buffered; FileShare.Read lets other readers open the
            // same file at the same time.
            result.Content = new StreamContent(new FileStream(instance.SavedJobStateFile, FileMode.Open, FileAccess.Read, FileShare.Read));
            result.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
            return result;
        }

        // GetProject(string)
        [HttpGet, TraceInWebDesignerLog]
        public HttpResponseMessage GetProject(string id)
        {
            IWebDesignerInstance instance = _clientManager.GetClientInstance(id, User);
            // As in GetJobState, a project file that does not exist yet counts as gone.
            if ((instance == null) || (!System.IO.File.Exists(instance.ProjectFile)))
            {
                return new HttpResponseMessage(HttpStatusCode.Gone);
            }

            var result = new HttpResponseMessage();
            result.Content = new StreamContent(new FileStream(instance.ProjectFile, FileMode.Open, FileAccess.Read, FileShare.Read));
            result.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
            return result;
        }

        // TryConnection()
        [HttpGet]
        public HttpResponseMessage TryConnection()
        {
            // Needs no id and touches no state, so it only shows that the endpoint can be reached.
            return new HttpResponseMessage(HttpStatusCode.OK);
        }

        // Upload(string, string)
        [HttpPost, TraceInWebDesignerLog]
        public HttpResponseMessage Upload(string id, [FromBody] string projectData)
        {
            IWebDesignerInstance instance = _clientManager.GetClientInstance(id, User);
            // The instance check comes first, so an unknown id answers 410 even when the body is
            // also empty.
            if (instance == null)
            {
                return new HttpResponseMessage(HttpStatusCode.Gone);
            }
            if (string.IsNullOrEmpty(projectData))
            {
                return new HttpResponseMessage(HttpStatusCode.BadRequest);
            }
            // Text that is not valid base64 makes Convert.FromBase64String throw FormatException.
            byte[] projectFileBytes = Convert.FromBase64String(projectData);

            if (instance.UploadCompleteAction != null)
            {
                // The callback gets the decoded bytes, while the event raised next only carries
                // the instance's project file path.
                instance.UploadCompleteAction(projectFileBytes);
            }
            WebDesignerConfig.TriggerOnUploadComplete(this, new UploadCompleteEventArgs(instance.ProjectFile));

            return new HttpResponseMessage(HttpStatusCode.OK);
        }

        // SetDesignerGUIDToSuccessful(string)
        [HttpGet, TraceInWebDesignerLog]
        public HttpResponseMessage SetDesignerGUIDToSuccessful(string id)
        {
            // A receipt is recorded only when the id resolves for the current user; the answer is
            // 200 either way.
            if ((_clientManager.GetClientInstance(id, User) != null))
            {
                // discard expired entries
                lock (_clientReceipts)
                {
                    // Each entry lives 30 seconds: a report at time t counts until t+30 s, so a
                    // check at t+29 s sees "True" and one at t+31 s sees "False". Expired entries
                    // are pruned only here, and a repeated report adds a second entry rather than
                    // extending the first.
                    _clientReceipts.RemoveAll(entry => entry.Item2 <= DateTime.UtcNow);
                    _clientReceipts.Add(new Tuple<string, DateTime>(id, DateTime.UtcNow.AddSeconds(30)));
                }
            }

            return new HttpResponseMessage(HttpStatusCode.OK);
        }

        // CheckDesignerIsStarted(string)
        [HttpGet, TraceInWebDesignerLog]
        public HttpResponseMessage CheckDesignerIsStarted(string id)
        {
            // The lock matches the one in SetDesignerGUIDToSuccessful, because the static List is
            // shared by all requests and is not thread-safe. No instance or user lookup happens
            // here.
            lock (_clientReceipts)
            {
                // Expired entries count as not started. The result is the text "True" or "False".
                bool isStarted = _clientReceipts.Find(entry => entry.Item1 == id && entry.Item2 > DateTime.UtcNow) != null;
                return new HttpResponseMessage
                {
                    Content = new StringContent(isStarted.ToString(), Encoding.UTF8, "text/plain"),
                    StatusCode = HttpStatusCode.OK
                };
            }
        }

        // DownloadDesigner()
        [HttpGet]
        public HttpResponseMessage DownloadDesigner()
        {
            // Opening the configured setup file throws when it does not exist; the
            // content-disposition header makes the browser save it under its own file name.
            var stream = new StreamContent(new FileStream(WebDesignerConfig.WebDesignerSetupFile, FileMode.Open, FileAccess.Read, FileShare.Read));
            stream.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            stream.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
            {
                FileName = Path.GetFileName(WebDesignerConfig.WebDesignerSetupFile)
            };

            return new HttpResponseMessage
            {
                StatusCode = HttpStatusCode.OK,
                Content = stream
            };
        }

        [HttpGet]
        public HttpResponseMessage RenewInstanceLifetime(string id)
        {
            // A malformed id is rejected with 400 before the client manager is consulted; a
            // well-formed id the manager cannot renew gets 410.
            if (! WebHelper.IsValidGuid(id))
            {
                return new HttpResponseMessage(HttpStatusCode.BadRequest);
            }
            if (WebDesignerConfig.ClientManager.RenewClientInstanceLifetime(id) == false)
            {
                return new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.Gone,
                };
            }
            return new HttpResponseMessage()
            {
                StatusCode = HttpStatusCode.OK
            };
        }


    }
}
#pragma warning restore 1591
