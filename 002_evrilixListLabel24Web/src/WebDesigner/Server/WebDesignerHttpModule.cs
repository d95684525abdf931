/*
 * Two small server types: an initializer hidden from editor browsing whose Initialize does
 * nothing, and a module that keeps the IHttpContextAccessor passed to Init and whose Dispose does
 * nothing.
 */
using evrilix.ListLabel24.Web.WebDesigner.Server;
using Microsoft.AspNetCore.Http;
using System;

namespace evrilix.ListLabel24.Web.WebDesigner.Server
{
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public static class WebDesignerServerInitializer
    {
        public static void Initialize() { }
    }

    public class WebDesignerHttpModule
    {
        private IHttpContextAccessor _httpContextAccessor;

        public void Dispose() { }

        public void Init(IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        private void Context_PostAuthorizeRequest(object sender, EventArgs e)
        {
            if (WebDesignerConfig.EnableSessionState)
            {
            }
        }
    }
}
