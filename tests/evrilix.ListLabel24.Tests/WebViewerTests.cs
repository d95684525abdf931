/*
 * Starts two loopback hosts once for all viewer tests through xUnit's class fixture: the example
 * host, and a host under path base "/app" whose only page renders the HTML5 viewer with the
 * options the Options delegate returns. ViewerPage sets that delegate so each render gets a new
 * ListLabel in the test's language over the shared customers DataSet, then fetches the page, and
 * the tests assert on its HTML. The last test calls ReportParametersHelper directly, with a
 * Renderer supplying its messages and formats, and sends no requests.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using evrilix.ListLabel24.Web;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace evrilix.ListLabel24.Tests
{
	/// <summary>Hosts on 127.0.0.1 that the viewer tests send their requests to: the example host, and one whose page renders the viewer with the options a test sets.</summary>
	public sealed class WebHostsFixture : IDisposable
	{
		internal readonly IWebHost Example;
		internal readonly IWebHost Viewer;
		internal readonly string ExampleUrl;
		internal readonly string ViewerUrl;
		/// <summary>
		/// Read on every page request, so each ViewerPage call applies to the next fetch; tests of
		/// one class run one after another, so they do not overwrite each other's options.
		/// </summary>
		internal Func<Html5ViewerOptions> Options;

		public WebHostsFixture()
		{
			int port = TestData.FreePort();
			// The example builds its own host, taking the port as its only argument.
			Example = global::WebHost.Program.BuildWebHost(new[] { port.ToString() });
			Example.Start();
			ExampleUrl = "http://127.0.0.1:" + port + "/";

			port = TestData.FreePort();
			Viewer = new WebHostBuilder().UseKestrel().UseUrls("http://127.0.0.1:" + port)
				.ConfigureServices(services => services.AddMvc())
				.Configure(app => app.UsePathBase("/app").Run(context =>
				{
					var html = context.RequestServices.GetRequiredService<IHtmlHelper>();
					((IViewContextAware)html).Contextualize(new ViewContext { HttpContext = context });
					return context.Response.WriteAsync(html.Html5Viewer("customers.lst", Options()).ToString());
				}))
				.Build();
			Viewer.Start();
			ViewerUrl = "http://127.0.0.1:" + port + "/";
		}

		public void Dispose()
		{
			Example.Dispose();
			Viewer.Dispose();
		}
	}

	public class WebViewerTests : IClassFixture<WebHostsFixture>
	{
		private static readonly HttpClient Http = new HttpClient();
		private readonly WebHostsFixture _hosts;

		public WebViewerTests(WebHostsFixture hosts)
		{
			_hosts = hosts;
		}

		private static string Get(string url)
		{
			// Blocks on the call; a failed status fails the test with the URL, status and body in
			// the message.
			using (var response = Http.GetAsync(url).GetAwaiter().GetResult())
			{
				string body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
				Assert.True(response.IsSuccessStatusCode, url + ": " + response.StatusCode + " " + body);
				return body;
			}
		}

		private string ViewerPage(Action<Html5ViewerOptions> setUp, LlLanguage language = LlLanguage.Default)
		{
			_hosts.Options = () =>
			{
				// UseCDNType None keeps the page's scripts local.
				var options = new Html5ViewerOptions { UseCDNType = CDNType.None };
				// A new ListLabel in the given language for every render, over the customers with
				// orders.
				options.OnListLabelRequest += (sender, e) => e.NewInstance = new ListLabel(language) { DataSource = TestData.CustomersWithOrders() };
				setUp(options);
				return options;
			};
			return Get(_hosts.ViewerUrl + "app/");
		}

		/// <summary>
		/// The instanceId the page's script declares, or "" when there is none, because a failed
		/// match has an empty group value.
		/// </summary>
		private static string InstanceId(string page) => Regex.Match(page, "var instanceId='([^']+)'").Groups[1].Value;

		[Fact]
		public void TheExampleHostServesTheViewerPageAndItsFullView()
		{
			string page = Get(_hosts.ExampleUrl);
			string id = InstanceId(page);
			Assert.NotEqual("", id);
			Assert.Contains("routePrefix='/Html5Viewer'", page);
			Assert.Contains("llLanguage='en';", page);
			Assert.Contains("isFullView=false", page);
			Assert.Contains("id='ll-viewer-header'", page);
			// The default export links call llExport with the format as an encoded argument.
			Assert.Contains("<li><a onclick=\"llExport(&#39;PDF&#39;); return false;\">#2684</a></li>", page);
			Assert.DoesNotContain("code.jquery.com", page);
			Assert.DoesNotContain("&lt;", page);

			// The "llid" query parameter opens the full view of the same instance, without the
			// header or export popup.
			string fullView = Get(_hosts.ExampleUrl + "?llid=" + id);
			Assert.Equal(id, InstanceId(fullView));
			Assert.Contains("isFullView=true", fullView);
			Assert.DoesNotContain("ll-viewer-header", fullView);
			Assert.DoesNotContain("export-popup", fullView);
		}

		[Fact]
		public void ThePageShowsTheExportLinksTheLanguageAndTheRoutePrefixItIsGiven()
		{
			// links given in the options are shown as they are, attributes encoded
			string page = ViewerPage(o => o.ExportLinks = new List<ViewerExportLink> { new ViewerExportLink("<b>Mine</b>", "/get?a=1&b=2", null, "_blank") });
			// Href and target are attribute-encoded ("&" becomes "&amp;") while the caption's
			// markup is written as given.
			Assert.Contains("<li><a href =\"/get?a=1&amp;b=2\" target=\"_blank\"><b>Mine</b></a></li></ul>", page);
			Assert.DoesNotContain("llExport(", page);

			// the handler sees the supported formats and may change them; a format without its own
			// caption shows its name (FPDF's caption is not the thumbnails button's string 5)
			var seen = new List<string>();
			page = ViewerPage(o => o.OnRenderExportLinks += (sender, e) =>
			{
				foreach (var link in e.ExportLinks)
					seen.Add(link.Format);
				e.ExportLinks.Clear();
				e.AddExportLink("Only", "/only", null, null);
			});
			// The handler is offered the supported formats, PDF and FPDF among them but not PRN,
			// and its replacement is the only link shown.
			Assert.Contains("PDF", seen);
			Assert.Contains("FPDF", seen);
			Assert.DoesNotContain("PRN", seen);
			Assert.Contains("<li><a href =\"/only\">Only</a></li></ul>", page);
			Assert.Single(Regex.Matches(page, "<li>"));
			page = ViewerPage(o => { });
			// FPDF has no caption of its own, so its link shows the format's name.
			Assert.Contains("llExport(&#39;FPDF&#39;); return false;\">FPDF</a>", page);

			// no links left: no export popup, the toolbar button stays
			page = ViewerPage(o => o.OnRenderExportLinks += (sender, e) => e.ExportLinks.Clear());
			Assert.Contains("id='ll-export'", page);
			Assert.DoesNotContain("export-popup", page);

			// no export button: neither button nor popup, and the handler is not asked
			bool asked = false;
			page = ViewerPage(o => { o.ShowToolbarExportButton = false; o.OnRenderExportLinks += (sender, e) => asked = true; });
			Assert.DoesNotContain("ll-export", page);
			Assert.DoesNotContain("export-popup", page);
			Assert.False(asked);

			// the language is the instance's; under a path base the route prefix follows it
			page = ViewerPage(o => { }, LlLanguage.GERMAN);
			Assert.Contains("llLanguageFormat='DD.MM.YYYY',llLanguage='de';", page);
			Assert.Contains("routePrefix='/app/Html5Viewer'", page);
			// pages rendered at the same time keep their own route prefix
			var pages = System.Threading.Tasks.Task.WhenAll(Enumerable.Range(0, 100).Select(i => Http.GetStringAsync(i % 2 == 0 ? _hosts.ExampleUrl : _hosts.ViewerUrl + "app/"))).GetAwaiter().GetResult();
			Assert.All(Enumerable.Range(0, 100), i => Assert.Contains(i % 2 == 0 ? "routePrefix='/Html5Viewer'" : "routePrefix='/app/Html5Viewer'", pages[i]));

			// without a ListLabel from the handler there is no viewer instance
			_hosts.Options = () => new Html5ViewerOptions();
			using (var response = Http.GetAsync(_hosts.ViewerUrl + "app/").GetAwaiter().GetResult())
				Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
		}

		private class Renderer : IReportParameterRenderer
		{
			/// <summary>
			/// "%s" takes the parameter's label, or its name when it has no label: for m3 the label
			/// gives "'Shape' may not be null", while the short text drops the quoted part.
			/// </summary>
			public string StringMayNotBeNull => "'%s' may not be null";
			/// <summary>
			/// The two characters backslash and "t" split the message into the full text "Required:
			/// '%s'" and the short text "Required".
			/// </summary>
			public string StringMayNotBeEmpty => "Required: '%s'\\tRequired";
			public string StringFormatError => "Bad value";
			public CultureInfo Culture => CultureInfo.InvariantCulture;
			public string DatePattern => "yyyy-MM-dd";
			public string TimePattern => " HH:mm";
		}

		[Fact]
		public void ReportParameterValuesAreCheckedByTheirRules()
		{
			var parameters = new List<ReportParameterWithData>
			{
				new ReportParameterWithData { Guid = "m1", Name = "Colors", MultipleChoice = true, MayBeEmpty = true },
				new ReportParameterWithData { Guid = "m2", Name = "Sizes", MultipleChoice = true, MayBeNull = true },
				new ReportParameterWithData { Guid = "m3", Name = "Shapes", Label = "Shape", MultipleChoice = true },
				new ReportParameterWithData { Guid = "n1", Name = "Count", SourceType = ReportParameterSourceType.Number },
				new ReportParameterWithData { Guid = "n2", Name = "Limit", SourceType = ReportParameterSourceType.Number, MayBeNull = true, NullKey = "<null>" },
				new ReportParameterWithData { Guid = "s1", Name = "Title", SourceType = ReportParameterSourceType.String },
				new ReportParameterWithData { Guid = "d1", Name = "From", SourceType = ReportParameterSourceType.DateTime },
				new ReportParameterWithData { Guid = "n3", Name = "Total", SourceType = ReportParameterSourceType.Number },
			};
			var values = new ConcurrentDictionary<string, string>();
			values["old"] = "x";

			// The input is guid "{:}" value pairs joined by "{-}"; every value is empty except
			// d1's date and n3's "abc".
			var errors = ReportParametersHelper.SetReportParameters("m1{:}{-}m2{:}{-}m3{:}{-}n1{:}{-}n2{:}{-}s1{:}{-}d1{:}2024-02-29{-}n3{:}abc", values, parameters, new Renderer());

			// an empty multiple choice value is fine when the parameter may be empty or null
			var failed = errors.ConvertAll(e => e.ReportParamGuid + ": " + e.FullErrorText + " | " + e.ShortErrorText);
			// m1 may be empty and m2 may be null, so their empty values pass; m3, n1 and s1 allow
			// neither, and "abc" is not a number.
			Assert.Equal(new[]
			{
				"m3: 'Shape' may not be null |  may not be null",
				"n1: 'Count' may not be null |  may not be null",
				"s1: Required: 'Title' | Required",
				"n3: Bad value | Bad value",
			}, failed);
			// Setting the parameters clears the entries the dictionary held before.
			Assert.False(values.ContainsKey("old"));
			// An empty value of a parameter that may be null is stored as its NullKey.
			Assert.Equal("<null>", values["n2"]);
			// A value that failed its check is still stored as entered.
			Assert.Equal("abc", values["n3"]);
			Assert.NotEqual("2024-02-29", values["d1"]);
			// A date is stored in the form GetProfContentsFromVariant gives it, not as the text
			// that was entered.
			Assert.Equal(LlCore.GetProfContentsFromVariant(new DateTime(2024, 2, 29)), values["d1"]);
		}
	}
}
