/*
 * Gives Razor views an extension method that renders the viewer markup for a report against the
 * current HTTP context and returns it as an unencoded HtmlString.
 */
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Primitives;

namespace evrilix.ListLabel24.Web
{
	public static class Html5ViewerMVCHelper
    {
		public static HtmlString Html5Viewer(this IHtmlHelper html, string reportName, Html5ViewerOptions viewerOptions)
		{
			var viewerRenderer = new Html5ViewerRenderer(reportName, viewerOptions);
			return new HtmlString(viewerRenderer.Render(html.ViewContext.HttpContext));
		}
	}
}
