using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Newtonsoft.Json;

namespace evrilix.ListLabel24.Web.WebDesigner.Server
{
    /// <summary>Answers 401 to a request that is not authenticated while WebDesignerConfig.AuthenticationMode is not None.</summary>
    public class AuthorizeIfRequiredAttribute : System.Attribute, IAuthorizationFilter
    {
        public void OnAuthorization(AuthorizationFilterContext context)
        {
            if (WebDesignerConfig.AuthenticationMode != WebDesignerAuthenticationModes.None && !(context.HttpContext.User?.Identity?.IsAuthenticated ?? false))
                context.Result = new UnauthorizedResult();
        }
    }

    /// <summary>Writes each call of the action to the web designer's log.</summary>
    public class TraceInWebDesignerLogAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            WebDesignerConfig.Logger.Debug(LogCategory.Webdesigner, "[WebDesigner] {0} {1}", context.ActionDescriptor.DisplayName, context.HttpContext.Request.Path);
        }
    }

    /// <summary>A cookie the designer sets before its first request.</summary>
    public class WebDesignerLaunchCookie
    {
        public string CookieName { get; set; }
        public string CookieValue { get; set; }
        public string CookiePath { get; set; }
    }

    /// <summary>What the desktop designer needs to start for a designer instance: the URLs it reads from, the language and the sign-in.</summary>
    public class WebDesignerLaunchInfo
    {
        public int Language { get; set; }
        public string GetConfigFileUrl { get; set; }
        public string GetFileUrl { get; set; }
        public WebDesignerAuthenticationModes AuthMode { get; set; }
        public WebDesignerLaunchCookie[] CookiesToSet { get; set; }

        /// <summary>The launch info as JSON, escaped to be a part of a URI.</summary>
        public string SerializeAsUriComponent()
        {
            return System.Uri.EscapeDataString(JsonConvert.SerializeObject(this, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
        }
    }
}
