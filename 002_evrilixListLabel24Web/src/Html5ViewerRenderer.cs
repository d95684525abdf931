/*
 * Produces the whole HTML fragment for the browser viewer as one string: meta and stylesheet tags,
 * optional jQuery Mobile CDN tags, inline scripts and styles read from embedded resources, a
 * script block of startup variables, then the page markup with toolbar, panels and export popup. A
 * request carrying an llid query value renders the fullscreen view of that existing instance;
 * without one, Render asks Html5ViewerController to create a new instance and adds the toolbar,
 * parameter panel and export list. Labels are fetched from Html5ViewerController by numeric text
 * id per instance, so the instance exists before any lookup.
 */
using Microsoft.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace evrilix.ListLabel24.Web
{
	using System.Web;

	/// <summary>
	/// BaseUrl is reassigned on every Render call, so it always reflects the last request this
	/// instance rendered.
	/// </summary>
	internal class Html5ViewerRenderer
	{
		private Html5ViewerOptions _viewerOptions;
		private string _reportName;

		/// <summary>
		/// The route prefix of this render, set by Render for the request it renders.
		/// </summary>
		internal string BaseUrl { get; private set; }

		/// <summary>
		/// Html5ViewerConfig.EnsureIsConfigured is called before anything else; a null options
		/// object is replaced by a new Html5ViewerOptions carrying the constructor defaults.
		/// </summary>
		public Html5ViewerRenderer(string reportName, Html5ViewerOptions viewerOptions)
		{
			Html5ViewerConfig.EnsureIsConfigured();

			if (viewerOptions == null)
			{
				_viewerOptions = new Html5ViewerOptions();
			}
			else
			{
				_viewerOptions = viewerOptions;
			}

			_reportName = reportName;
		}

		public string Render(Microsoft.AspNetCore.Http.HttpContext httpContext)
		{
			var applicationFolder = httpContext.Request.GetApplicationPath();
			if (applicationFolder.Length > 1)
				applicationFolder += "/";
			bool mobileDevice = false;

			BaseUrl = Html5ViewerConfig.RoutePrefix;

			// A UrlHelper over an empty route and action descriptor is enough for Content("~"),
			// which resolves the base path of this request.
			var urlHelper = new Microsoft.AspNetCore.Mvc.Routing.UrlHelper(new Microsoft.AspNetCore.Mvc.ActionContext(httpContext.Request.HttpContext, new Microsoft.AspNetCore.Routing.RouteData(), new Microsoft.AspNetCore.Mvc.Abstractions.ActionDescriptor()));
			var rootApp = urlHelper.Content("~");
			// Under a path base the prefix goes behind it: rootApp "/reports" and RoutePrefix
			// "viewer" give "/reports/viewer"; when Content yields blank or "/", the prefix alone
			// is kept.
			if (!string.IsNullOrWhiteSpace(rootApp) && rootApp != "/")
			{
				if (!rootApp.EndsWith("/"))
					rootApp += "/";

				BaseUrl = rootApp + Html5ViewerConfig.RoutePrefix;
			}

			// Makes the prefix root-relative, e.g. "viewer" becomes "/viewer", before it is
			// emitted as the routePrefix script variable.
			if (!BaseUrl.StartsWith("/"))
				BaseUrl = "/" + BaseUrl;

			// when this comes with an instance ID, it shows the fullscreen view
			// without it, it shows the viewer with property grid
			StringValues instanceId;
			// TryGetValue leaves instanceId empty when llid is absent, so absent, empty and
			// whitespace values all take the new-instance path.
			httpContext.Request.Query.TryGetValue("llid", out instanceId);
			bool fullView = true;

			if (string.IsNullOrWhiteSpace(instanceId))
			{
				// Only this path creates an instance, and it also clears fullView, so the toolbar
				// and parameter panel are emitted.
				instanceId = Html5ViewerController.CreateInstance(_reportName, _viewerOptions);
				fullView = false;
			}

			// Pre-sized to 210,000 characters to limit reallocation while the embedded scripts and
			// styles are appended.
			StringBuilder sb = new StringBuilder(210 * 1000);

			sb.Append("<meta http-equiv='Content-type' content='text/html;charset=UTF-8'>");

			if (!string.IsNullOrWhiteSpace(_viewerOptions.ThemeCSSUrl))
				sb.AppendFormat("<link rel='stylesheet' href='{0}' />", _viewerOptions.ThemeCSSUrl);

			if (!string.IsNullOrWhiteSpace(_viewerOptions.ThemeIconsCSSUrl))
				sb.AppendFormat("<link rel='stylesheet' href='{0}' />", _viewerOptions.ThemeIconsCSSUrl);

			if (_viewerOptions.AddViewPortMetatag)
			{
				sb.Append("<meta name='viewport' content='initial-scale=1, maximum-scale=1'>");
			}

			#region Css Includes


			// The protocol-relative URLs take the scheme of the hosting page, so an HTTPS page
			// loads them over HTTPS.
			switch (_viewerOptions.UseCDNType)
			{
				case CDNType.JQuery:
					sb.Append("<link rel='stylesheet' type='text/css' href='//code.jquery.com/mobile/1.4.5/jquery.mobile-1.4.5.min.css'>\r\n\t\t\t\t\t\t\t\t" +
								"<script type='text/javascript' src='//code.jquery.com/jquery-1.11.2.min.js'></script>\r\n\t\t\t\t\t\t\t\t" +
								"<script type='text/javascript' src='//code.jquery.com/mobile/1.4.5/jquery.mobile-1.4.5.min.js'></script>");
					break;
				case CDNType.Google:
					sb.Append("<link rel='stylesheet' type='text/css' href='//ajax.googleapis.com/ajax/libs/jquerymobile/1.4.5/jquery.mobile.min.css'>\r\n\t\t\t\t\t\t\t\t" +
								"<script type='text/javascript' src='//ajax.googleapis.com/ajax/libs/jquery/1.11.2/jquery.min.js'></script>\r\n\t\t\t\t\t\t\t\t" +
								"<script type='text/javascript' src='//ajax.googleapis.com/ajax/libs/jquerymobile/1.4.5/jquery.mobile.min.js'></script>");
					break;
			}


			// Moment and the date picker are inlined only when the parameter panel is also
			// rendered, which happens only outside the full view.
			if (!fullView)
			{
				sb.AppendFormat("<script type='text/javascript'>{0}</script>", EmbeddedResourceAsString("evrilix.ListLabel24.Web.Minified.momentmin.js"));
			}

			if (fullView == false)
			{
				sb.AppendFormat("<script type='text/javascript'>{0}</script>", EmbeddedResourceAsString("evrilix.ListLabel24.Web.Minified.datepickermin.js"));
				sb.AppendFormat("<style type='text/css'>{0}</style>", EmbeddedResourceAsString("evrilix.ListLabel24.Web.Minified.datepickermin.css"));
			}

			sb.AppendFormat("<style type='text/css'>{0}</style>", EmbeddedResourceAsString("evrilix.ListLabel24.Web.Minified.Html5ViewerMin.css"));

			#endregion

			sb.Append("<script type='text/javascript'>");

			// Key is emitted as llLanguage and Value as llLanguageFormat, the same pair shape
			// ReportParametersHelper.GetLanguagei18n returns, e.g. "de" and "DD.MM.YYYY".
			var languageFormat = Html5ViewerController.GetLanguage(instanceId);

			// One var declaration chained by commas runs up to llLanguage; separate assignments
			// follow. Booleans are lower-cased because C# prints True and False, which are not
			// JavaScript literals.
			sb.AppendFormat("var instanceId='{0}',", HttpUtility.JavaScriptStringEncode(instanceId));
			sb.AppendFormat("routePrefix='{0}',", BaseUrl);
			sb.AppendFormat("isMobileDevice={0},", mobileDevice.ToString().ToLowerInvariant());
			sb.AppendFormat("isFullView={0},", fullView.ToString().ToLowerInvariant());
			sb.AppendFormat("llExportingMsg='{0}',", Html5ViewerController.GetTranslatedString(instanceId, 3582, true));
			sb.AppendFormat("llLanguageFormat='{0}',", languageFormat.Value);
			sb.AppendFormat("llLanguage='{0}';", languageFormat.Key);
			sb.AppendFormat("showThumbnailsInit={0};", _viewerOptions.ShowThumbnails.ToString().ToLower());
			sb.AppendFormat("thumbnailsAvailable={0};", _viewerOptions.ThumbnailsAvailable.ToString().ToLower());
			sb.AppendFormat("extendedScrolling={0};", _viewerOptions.ExtendedScrolling.ToString().ToLower());
			sb.AppendFormat("printTimeOut={0};", _viewerOptions.PrintTimeOut.ToString().ToLower());

			sb.Append("</script>");



			// This page div stays open until after the export popup, so every panel and popup
			// below is nested in it.
			sb.AppendFormat("<div data-role='page' id='ll-viewer-page' data-theme='{0}'>", _viewerOptions.DataTheme);

			if (!fullView)
			{
				sb.AppendFormat("<div data-role='header' id='ll-viewer-header' data-position='fixed' data-tap-toggle='false'{0} {1}>", fullView ? " style='display:none;'" : " style='overflow:hidden;'", mobileDevice ? "data-disable-page-zoom='false'" : "data-disable-page-zoom='true'");
				// Titles map by placeholder index, not by argument order: {4} goes to the
				// parameter toggle, {1} to drill-down back, {2} and {3} to previous and next page.
				sb.AppendFormat("<div data-role='controlgroup' data-type='horizontal' class='ui-btn-left'>\r\n                " +
                "<a href='' class='ui-btn ui-btn-icon-right ui-icon-bars ui-btn-icon-notext ' title='{4}' id='toggle-reportparameters' style='display:none;'>Report parameters</a>\r\n                " +
				"<a href='' class='ui-btn ui-btn-icon-right ui-icon-arrow-u ui-btn-icon-notext' title='{1}' id='drill-down-back' style='opacity:0.4'>Back</a>\r\n                " +
				"<a href='' class='ui-btn ui-btn-icon-right ui-icon-carat-l ui-btn-icon-notext ' title='{2}' id='prevPage'>Previous</a>\r\n                " +
				"<input id='pageNumberField' data-wrapper-class='controlgroup-textinput ui-btn' type='text' value='0'>\r\n                " +
				"<a href='' class='ui-btn ui-btn-icon-right ui-icon-carat-r ui-btn-icon-right '  title='{3}' id='nextPage'>/ ?</a>",
													Html5ViewerController.GetTranslatedStringFromButton(instanceId, 30602, "@", ":"),
													Html5ViewerController.GetTranslatedStringFromButton(instanceId, 30400, "@", ":"),
													Html5ViewerController.GetTranslatedStringFromButton(instanceId, 33180),
													Html5ViewerController.GetTranslatedStringFromButton(instanceId, 33181),
													Html5ViewerController.GetTranslatedStringFromButton(instanceId, 33179));

				// The zoom reset title is the literal "100%" rather than a translated text.
				if (mobileDevice == false)
				{
					sb.AppendFormat("<a href='' class='ui-btn ui-corner-all ui-icon-zoomin ui-btn-icon-notext ' title='{0}' id='LLZoomIn'>Zoom in</a>\r\n                    " +
											"<a href='' class='ui-btn ui-corner-all ui-icon-zoomout ui-btn-icon-notext '  title='{1}'  id='LLZoomOut'>Zoom out</a>\r\n                    " +
											"<a href='' class='ui-btn ui-corner-all ui-icon-zoomreset ui-btn-icon-notext ' title='{2}' id='LLZoomReset'>Zoom reset</a>",
										Html5ViewerController.GetTranslatedStringFromButton(instanceId, 30600, "@", ":"),
										Html5ViewerController.GetTranslatedStringFromButton(instanceId, 30601, "@", ":"),
										"100%");
				}

				if (_viewerOptions.ShowToolbarExportButton)
				{
					// The translated text for 30241 holds two labels split by '/'; the last is the
					// export label and index 0 the print label. A text without '/' (the engine
					// stand-in answers "#<id>") gives both.
					sb.AppendFormat("<a href='' class='ui-btn ui-corner-all ui-icon-export ui-btn-icon-notext ' title='{0}' id='ll-export' style='opacity:0.4'>Export</a>", Html5ViewerController.GetTranslatedStringFromButton(instanceId, 30241, "@", ":").Split('/').Last());
				}
				if (_viewerOptions.ShowToolbarPrintButton)
				{
					sb.AppendFormat("<a class='ui-btn ui-corner-all ui-icon-printer ui-btn-icon-notext ' title='{0}' id='printBtn' target='_newtab' href='#' style='opacity:0.4'>Print</a>",
																				Html5ViewerController.GetTranslatedStringFromButton(instanceId, 30241, "@", ":").Split('/')[0]);
				}

				if (_viewerOptions.ShowToolbarCancelButton)
				{
					// The cancel title likewise keeps only the part before the first '/'; a text
					// without '/' is used whole.
					sb.AppendFormat("<a class='ui-btn ui-corner-all ui-icon-delete ui-btn-icon-notext ' title='{0}' id='cancelBtn' style='opacity:1'>Cancel</a>",
																Html5ViewerController.GetTranslatedStringFromButton(instanceId, 17321, "@", ":").Split('/')[0]);
				}

				// Closes the controlgroup opened by the first toolbar format and then the header
				// div.
				sb.Append("</div><span class='ui-title' /></div>");

				// On desktop the panel pushes the content aside and cannot be swiped or tapped
				// away; the mobile variant overlays the content and keeps jQuery Mobile's default
				// dismiss behaviour.
				if (mobileDevice)
				{
					sb.Append("<div data-role='panel' data-animate='false' data-position-fixed='true' id='report-params-panel' data-position='left' data-display='overlay'>");
				}
				else
				{
					sb.Append("<div data-role='panel' data-animate='false' data-position-fixed='true' data-swipe-close='false' id='report-params-panel' data-position='left' data-dismissible='false' data-display='push'>");
				}

				sb.AppendFormat(@"<div data-role='header'  data-position='fixed' data-tap-toggle='false' id='panelTitle'>
                                <div data-role='controlgroup' data-type='horizontal'    class='ui-btn-left'>
                                    <a href='' class='ui-btn ui-btn-icon-right ui-icon-filter ui-btn-icon-notext ui-first-child ui-alt-icon ui-nodisc-icon' title='{0}' id='showReportParameters'>Report parameters</a>
                                    <a href='' class='ui-btn ui-btn-icon-right ui-icon-thumbnails ui-btn-icon-notext ui-last-child ui-alt-icon ui-nodisc-icon'  title='{1}' id='showThumbnails'>Thumbnails</a>
                                </div>
                            </div>
                    ",
				Html5ViewerController.GetTranslatedString(instanceId, 16038, false),
				Html5ViewerController.GetTranslatedString(instanceId, 5, false));

				// control-wrapper holds both the parameter form and the thumbnails wrapper; it is
				// closed together with the panel after the thumbnails wrapper.
				sb.Append("<div id='control-wrapper'><div id='report-params-wrapper'").Append(_viewerOptions.UseUIMiniStyle ? " class='ui-mini'" : "").Append(">");
				sb.AppendFormat("<h3>{0}</h3>", Html5ViewerController.GetTranslatedString(instanceId, 16038, false));
				sb.Append("<div id='report-params-content'></div>");
				// The handler returns false so the '#' href does not navigate after
				// applyReportParams runs.
				sb.AppendFormat("<br /><a href='#' class='ui-btn ui-icon-recycle ui-btn-icon-left' onclick='applyReportParams(event); return false;'>{0}</a>",
				  Html5ViewerController.GetTranslatedString(instanceId, 33165, false));
				sb.Append("</div>");

				//thumbnails panel
				sb.Append("<div id='thumbnails-wrapper'></div>");

				sb.Append("</div></div>"); // end of panel
			}

			// Emitted in both views: the main content area and the drill-down popup lie outside
			// the full-view check.
			sb.Append("<div id='zoomContainer'><div role='main' class='ui-content' id='ll-viewer-main'></div></div>\r\n                            " +
								"<div id='drill-down-popup' data-role='popup' data-overlay-theme='a' data-history='false'>\r\n                                " +
								  "<ul id='ddmenu' data-role='listview' data-inset='true' data-split-theme='d'></ul>\r\n                            " +
								"</div>");

			// Links come from options.ExportLinks when set, which skips both the format query and
			// OnRenderExportLinks; otherwise one link per supported format is built, named by
			// GetExportFormatNameForExtension, and handlers may change the list before it is
			// written.
			if ((fullView == false) && (_viewerOptions.ShowToolbarExportButton))
			{
				IList<ViewerExportLink> exportLinks;
				if (_viewerOptions.ExportLinks != null)
				{
					exportLinks = _viewerOptions.ExportLinks;
				}
				else
				{
					var supportedExportFormats = Html5ViewerController.GetSupportedExportFormats(instanceId);
					var e = new RequestExportLinksEventArgs();
					foreach (var format in supportedExportFormats)
						e.AddExportLink(GetExportFormatNameForExtension(instanceId, format), href: null, onClick: "llExport('" + format + "'); return false;", target: null).Format = format;
					_viewerOptions.RaiseOnRenderExportLinks(_viewerOptions, e);
					exportLinks = e.ExportLinks;
				}

				// An empty list leaves out the whole export popup.
				if (exportLinks.Count > 0)
				{
					sb.Append(@"<div id='export-popup' data-role='popup' data-overlay-theme='a' data-history='false'>
								<ul data-role='listview' data-inset='true' data-split-theme='d'").Append(_viewerOptions.UseUIMiniStyle ? " class='ui-mini'" : "").Append(">");
					foreach (var item in exportLinks)
					{
						// Each attribute is written only when its value is non-null,
						// attribute-encoded inside double quotes.
						sb.AppendFormat("<li><a");
						if (item.Href != null) sb.Append(" href =\"").Append(HttpUtility.HtmlAttributeEncode(item.Href)).Append("\"");
						if (item.OnClick != null) sb.Append(" onclick=\"").Append(HttpUtility.HtmlAttributeEncode(item.OnClick)).Append("\"");
						if (item.Target != null) sb.Append(" target=\"").Append(HttpUtility.HtmlAttributeEncode(item.Target)).Append("\"");
						sb.Append(">").Append(item.Text).Append("</a></li>");
					}
					sb.Append("</ul></div>");
				}
			}

			// Closes the ll-viewer-page div.
			sb.Append("</div>");

			sb.Append("<iframe id='downloadFrame' style='display:none'></iframe>");

			// Appended last so that, as inline scripts, they run after the markup and startup
			// variables above have been parsed.
			sb.AppendFormat("<script type='text/javascript'>{0}</script>", EmbeddedResourceAsString("evrilix.ListLabel24.Web.Minified.Html5ViewerMin.js"));
			sb.AppendFormat("<script type='text/javascript'>{0}</script>", EmbeddedResourceAsString("evrilix.ListLabel24.Web.Minified.ReportParamsSharedMin.js"));

			return sb.ToString();
		}

		/// <summary>
		/// Reads a manifest resource of this assembly fully as text, with StreamReader's default
		/// UTF-8 and byte-order-mark detection; name is the full resource name, namespace and
		/// folder path joined by dots.
		/// </summary>
		internal string EmbeddedResourceAsString(string name)
		{
			var sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(name));
			string value = String.Empty;
			if (sr != null)
			{
				value = sr.ReadToEnd();
				sr.Dispose();
			}
			return value;
		}

		/// <summary>
		/// Maps an extension through ExportEnumHelper to a translated display name; any target
		/// without a case here shows the extension itself. ExportMeta and ExportGrid share one text
		/// id.
		/// </summary>
		private string GetExportFormatNameForExtension(string instanceId, string extension)
		{
			switch (ExportEnumHelper.GetTargetFromString(extension))
			{
				case LlExportTarget.ExportCsv:
					return Html5ViewerController.GetTranslatedString(instanceId, 2602, false);
				case LlExportTarget.ExportHtml4:
					return Html5ViewerController.GetTranslatedString(instanceId, 2002, false);
				case LlExportTarget.ExportXml:
					return Html5ViewerController.GetTranslatedString(instanceId, 2802, false);
				case LlExportTarget.ExportRtf:
					return Html5ViewerController.GetTranslatedString(instanceId, 2402, false);
				case LlExportTarget.ExportTxt:
					return Html5ViewerController.GetTranslatedString(instanceId, 2404, false);
				case LlExportTarget.ExportTxtCsv:
					return Html5ViewerController.GetTranslatedString(instanceId, 2405, false);
				case LlExportTarget.ExportRtfTextOnly:
					return Html5ViewerController.GetTranslatedString(instanceId, 2406, false);
				case LlExportTarget.ExportWmf:
					return Html5ViewerController.GetTranslatedString(instanceId, 2403, false);
				case LlExportTarget.ExportTiff:
					return Html5ViewerController.GetTranslatedString(instanceId, 2407, false);
				case LlExportTarget.ExportMeta:
					return Html5ViewerController.GetTranslatedString(instanceId, 2702, false);
				case LlExportTarget.ExportGrid:
					return Html5ViewerController.GetTranslatedString(instanceId, 2702, false);
				case LlExportTarget.ExportGdi:
					return Html5ViewerController.GetTranslatedString(instanceId, 2892, false);
				case LlExportTarget.ExportWordMl:
					return Html5ViewerController.GetTranslatedString(instanceId, 2102, false);
				case LlExportTarget.ExportDocx:
					return Html5ViewerController.GetTranslatedString(instanceId, 2010, false);
				case LlExportTarget.ExportExcelXml:
					return Html5ViewerController.GetTranslatedString(instanceId, 2668, false);
				case LlExportTarget.ExportXlsx:
					return Html5ViewerController.GetTranslatedString(instanceId, 2680, false);
				case LlExportTarget.ExportPdf14:
					return Html5ViewerController.GetTranslatedString(instanceId, 2684, false);
				case LlExportTarget.ExportPdfExtended:
					return Html5ViewerController.GetTranslatedString(instanceId, 2302, false);
				case LlExportTarget.ExportPdfExtended2:
					return Html5ViewerController.GetTranslatedString(instanceId, 2902, false);
				case LlExportTarget.ExportPost:
					return Html5ViewerController.GetTranslatedString(instanceId, 2908, false);
				case LlExportTarget.ExportPclWithMetaOutput:
					return Html5ViewerController.GetTranslatedString(instanceId, 2872, false);
				case LlExportTarget.ExportPrinter:
					return Html5ViewerController.GetTranslatedString(instanceId, 2691, false);
				default:
					return extension;
			}
		}
	}
}
