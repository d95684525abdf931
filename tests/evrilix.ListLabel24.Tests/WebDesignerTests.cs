using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using evrilix.ListLabel24.DataProviders;
using evrilix.ListLabel24.Web.DataProviders;
using evrilix.ListLabel24.Web.WebDesigner.Client;
using evrilix.ListLabel24.Web.WebDesigner.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace evrilix.ListLabel24.Tests
{
	/// <summary>
	/// The web designer's server on a Kestrel host on 127.0.0.1 (set up like examples/WebHost, with its
	/// DesignerSetup answering "/StartDesigner"), and the designer's side reading it over HTTP.
	/// </summary>
	public class WebDesignerTests : IDisposable
	{
		private static readonly HttpClient Http = new HttpClient();
		private readonly IWebHost _host;
		private readonly string _baseUrl;
		private DataSet _data = TestData.CustomersWithOrders();

		public WebDesignerTests()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			_baseUrl = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			string folder = TestData.NewFolder();
			_host = new WebHostBuilder()
				.UseKestrel()
				.UseUrls(_baseUrl)
				.ConfigureServices(services =>
				{
					services.AddMvc().AddWebApiConventions().AddApplicationPart(typeof(WebDesignerController).Assembly);
					services.AddMemoryCache();
					services.AddHttpContextAccessor();
				})
				.Configure(app =>
				{
					WebHost.DesignerSetup.Map(app, "/StartDesigner", () => new AdoDataProvider(_data), folder);
					app.UseMvc(routes => WebDesignerConfig.RegisterRoutes(routes));
				})
				.Build();
			_host.Start();
		}

		public void Dispose() => _host.Dispose();

		private static (HttpStatusCode Status, string Body) Send(HttpMethod method, string url, object json = null)
		{
			var request = new HttpRequestMessage(method, url);
			if (json != null)
				request.Content = new StringContent(JsonConvert.SerializeObject(json), Encoding.UTF8, "application/json");
			using (var response = Http.SendAsync(request).Result)
				return (response.StatusCode, response.Content.ReadAsStringAsync().Result);
		}

		private (HttpStatusCode Status, string Body) Get(string path) => Send(HttpMethod.Get, _baseUrl + path);

		private (HttpStatusCode Status, string Body) Post(string path, object json) => Send(HttpMethod.Post, _baseUrl + path, json);

		/// <summary>Starts a designer session as a browser does and reads its launch info and its config once.</summary>
		private JObject StartDesigner()
		{
			string launchUrl = Get("StartDesigner").Body;
			Assert.StartsWith(WebDesignerConfig.WEBDESIGNER_CUSTOM_PROTOCOL, launchUrl);
			var launchInfo = JObject.Parse(Uri.UnescapeDataString(launchUrl.Substring(WebDesignerConfig.WEBDESIGNER_CUSTOM_PROTOCOL.Length)));
			var config = Send(HttpMethod.Get, (string)launchInfo["GetConfigFileUrl"]);
			Assert.Equal(HttpStatusCode.OK, config.Status);
			return JObject.Parse(config.Body);
		}

		private static WebDesignerDataProvider ClientProvider(JObject config)
		{
			var client = new SelratecHttpClient { DesignerInstanceID = Guid.Parse((string)config["Instance"]) };
			return new WebDesignerDataProvider(client, (string)config["Server"], (string)config["Controller"]);
		}

		private static string Lines(params string[] lines) => string.Join("\n", lines) + "\n";

		[Fact]
		public void TheClientProviderPrintsTheServersMasterDetailRows()
		{
			string folder = TestData.NewFolder();
			using (var provider = ClientProvider(StartDesigner()))
			using (var ll = TestData.Exporting(provider, folder))
				ll.Print(LlProject.List, Path.Combine(folder, "report.lst"), false, LlPrintMode.Export);
			Assert.Equal(Lines("CustomerID\tName", "1\tAlpha", "  OrderID\tCustomerID\tTotal", "  10\t1\t99.5", "  11\t1\t12",
				"2\tBeta", "  OrderID\tCustomerID\tTotal", "  20\t2\t7.25"), File.ReadAllText(Path.Combine(folder, "out.txt")));
		}

		[Fact]
		public void AProjectIsUploadedAndReadBack()
		{
			string id = (string)StartDesigner()["Instance"];
			byte[] project = Encoding.UTF8.GetBytes("a project\n");
			Assert.Equal(HttpStatusCode.OK, Post("WebDesignerHandler/WebDesignerHandler/Upload/" + id, Convert.ToBase64String(project)).Status);
			Assert.Equal("a project\n", Get("WebDesignerHandler/WebDesignerHandler/GetProject/" + id).Body);
			Assert.Equal(Convert.ToBase64String(project), Get("WebDesignerHandler/WebDesignerHandler/GetFile/" + id + "?fileName=report.lst").Body);
		}

		[Fact]
		public void RepositoryItemsAreStoredListedLoadedAndDeleted()
		{
			string repository = "WebDesignerHandler/WebDesignerRepository/";
			string id = (string)StartDesigner()["Instance"];
			string item = "repository://{" + Guid.NewGuid() + "}";
			string query = "?repoItemID=" + Uri.EscapeDataString(item);
			var stored = Post(repository + "StoreItemContent/" + id, new { InternalID = item, Descriptor = "Report", Type = "LST", LastModificationUTC = DateTime.UtcNow, Payload = new byte[] { 1, 2, 3 } });
			Assert.Equal(HttpStatusCode.OK, stored.Status);

			var items = JArray.Parse(Get(repository + "GetItems/" + id).Body);
			Assert.Equal(new[] { item + " Report LST" }, items.Select(i => i["InternalID"] + " " + i["Descriptor"] + " " + i["Type"]));
			Assert.Equal("Report", (string)JObject.Parse(Get(repository + "GetItemMetadata/" + id + query).Body)["Descriptor"]);
			using (var response = Http.GetAsync(_baseUrl + repository + "LoadItemContent/" + id + query).Result)
				Assert.Equal(new byte[] { 1, 2, 3 }, response.Content.ReadAsByteArrayAsync().Result);

			Assert.True((bool)JObject.Parse(Post(repository + "SetLockState/" + id + query, new { AquireLock = true }).Body)["WasLocked"]);
			Assert.False((bool)JObject.Parse(Post(repository + "SetLockState/" + id + query, new { AquireLock = true }).Body)["WasLocked"]);
			Assert.Equal(HttpStatusCode.OK, Post(repository + "SetLockState/" + id + query, new { AquireLock = false }).Status);

			Assert.Equal(HttpStatusCode.OK, Post(repository + "DeleteItem/" + id + query, new { }).Status);
			Assert.Equal("[]", Get(repository + "GetItems/" + id).Body);
		}
	}
}
