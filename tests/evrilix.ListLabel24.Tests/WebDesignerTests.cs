/*
 * Runs the web designer's server on a fresh Kestrel host per test, with MVC discovering the
 * designer's controllers, a middleware that signs a request in from its "User" header, and a
 * launch route at "/StartDesigner" whose data provider is _provider when set, else an ADO provider
 * over _data. Each test starts a session through StartDesigner, which reads the launch link and
 * then the session's config once. It then either calls the server's routes through Send, Get and
 * Post or reads tables through a WebDesignerDataProvider built from that config. xUnit creates a
 * new class instance per test, so _data and _provider set inside a test affect only that test's
 * host. WebDesignerConfig's settings and event are static and shared, so tests that change them
 * restore them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Principal;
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
using Npgsql;
using Xunit;

namespace evrilix.ListLabel24.Tests
{
	/// <summary>
	/// The web designer's server on a Kestrel host on 127.0.0.1 (set up like examples/WebHost, with its
	/// DesignerSetup answering "/StartDesigner"), and the designer's side reading it over HTTP.
	/// </summary>
	public class WebDesignerTests : IDisposable
	{
		/// <summary>
		/// One static client serves every test and every host; all calls pass absolute URLs, so it
		/// needs no base address.
		/// </summary>
		private static readonly HttpClient Http = new HttpClient();
		private readonly IWebHost _host;
		private readonly string _baseUrl;
		/// <summary>
		/// Read by the launch route's factory when it runs, not when the host is built, so a test
		/// can replace it before calling StartDesigner.
		/// </summary>
		private DataSet _data = TestData.CustomersWithOrders();
		/// <summary>
		/// Null unless a test sets it; when set it wins over _data in the launch route's factory.
		/// </summary>
		private IDataProvider _provider;

		public WebDesignerTests()
		{
			// The port comes from a listener that is opened and closed again, so Kestrel can bind
			// it here.
			_baseUrl = "http://127.0.0.1:" + TestData.FreePort() + "/";
			string folder = TestData.NewFolder();
			_host = new WebHostBuilder()
				.UseKestrel()
				.UseUrls(_baseUrl)
				.ConfigureServices(services =>
				{
					// AddApplicationPart makes MVC scan the assembly of WebDesignerController,
					// whose controllers do not live in the test assembly.
					services.AddMvc().AddWebApiConventions().AddApplicationPart(typeof(WebDesignerController).Assembly);
					services.AddMemoryCache();
					services.AddHttpContextAccessor();
				})
				.Configure(app =>
				{
					// the test signs a request in by the header "User": "windows" or a name (signed in by a cookie)
					app.Use((context, next) =>
					{
						// A missing header converts to null and leaves the request anonymous,
						// "windows" signs in as the current Windows account, and any other value
						// signs in a name claim under the "Cookies" scheme.
						string user = context.Request.Headers["User"];
						if (user == "windows")
							context.User = new ClaimsPrincipal(WindowsIdentity.GetCurrent());
						else if (user != null)
							context.User = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, user) }, "Cookies"));
						// Without the call to next the request would end here and never reach the
						// designer's routes.
						return next();
					});
					// Mapped after the sign-in middleware so the launch route sees context.User;
					// the lambda captures this and reads both fields each time it runs.
					WebHost.DesignerSetup.Map(app, "/StartDesigner", () => _provider ?? new AdoDataProvider(_data), folder);
					// Adds the routes that the "WebDesignerHandler/..." and "WebDesigner/..."
					// paths below rely on.
					app.UseMvc(routes => WebDesignerConfig.RegisterRoutes(routes));
				})
				.Build();
			// Start returns once Kestrel listens, so a test can send requests as soon as the
			// constructor ends.
			_host.Start();
		}

		/// <summary>
		/// Stops this test's host, and with it the port and the sessions it held.
		/// </summary>
		public void Dispose() => _host.Dispose();

		/// <summary>
		/// Blocks on each task and returns the status and body without throwing on error statuses,
		/// so tests can assert 400 or 410 answers. A string argument is serialized as a JSON string
		/// literal, so "AA==" goes out with its quotes.
		/// </summary>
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
			// The launch route answers with the designer's custom protocol prefix followed by an
			// escaped JSON object.
			string launchUrl = Get("StartDesigner").Body;
			Assert.StartsWith(WebDesignerConfig.WEBDESIGNER_CUSTOM_PROTOCOL, launchUrl);
			// The prefix is cut off, the rest unescaped and parsed, which yields fields such as
			// GetConfigFileUrl.
			var launchInfo = JObject.Parse(Uri.UnescapeDataString(launchUrl.Substring(WebDesignerConfig.WEBDESIGNER_CUSTOM_PROTOCOL.Length)));
			// GetConfigFileUrl is a full URL, so it goes through Send rather than Get, which would
			// prepend _baseUrl.
			var config = Send(HttpMethod.Get, (string)launchInfo["GetConfigFileUrl"]);
			Assert.Equal(HttpStatusCode.OK, config.Status);
			// The config's Instance, Server and Controller fields are what ClientProvider and the
			// tests read.
			return JObject.Parse(config.Body);
		}

		private static WebDesignerDataProvider ClientProvider(JObject config)
		{
			// The client carries the session's instance id, and the provider addresses the server
			// and controller named in the config.
			var client = new SelratecHttpClient { DesignerInstanceID = Guid.Parse((string)config["Instance"]) };
			return new WebDesignerDataProvider(client, (string)config["Server"], (string)config["Controller"]);
		}

		/// <summary>
		/// Lines("a", "b") gives "a\nb\n": each line ends with a newline, the last one included, as
		/// in the text export.
		/// </summary>
		private static string Lines(params string[] lines) => string.Join("\n", lines) + "\n";

		[Fact]
		public void TheClientProviderPrintsTheServersMasterDetailRows()
		{
			string folder = TestData.NewFolder();
			// Printing through the client provider makes every table and row travel over HTTP from
			// the server's ADO provider.
			using (var provider = ClientProvider(StartDesigner()))
			using (var ll = TestData.Exporting(provider, folder))
				ll.Print(LlProject.List, Path.Combine(folder, "report.lst"), false, LlPrintMode.Export);
			// Each customer row is followed by its orders, indented two spaces under their own
			// header; 12.0 is exported as "12".
			Assert.Equal(Lines("CustomerID\tName", "1\tAlpha", "  OrderID\tCustomerID\tTotal", "  10\t1\t99.5", "  11\t1\t12",
				"2\tBeta", "  OrderID\tCustomerID\tTotal", "  20\t2\t7.25"), File.ReadAllText(Path.Combine(folder, "out.txt")));
		}

		[Fact]
		public void AProjectIsUploadedAndReadBack()
		{
			// The config's Instance is the session id that every handler route takes.
			string id = (string)StartDesigner()["Instance"];
			// a new session's project is the example's report
			byte[] report = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reports", "customers.lst"));
			// GetFile answers the file's bytes as base64, while GetProject below answers them as
			// text.
			Assert.Equal(Convert.ToBase64String(report), Get("WebDesignerHandler/WebDesignerHandler/GetFile/" + id + "?fileName=report.lst").Body);
			Assert.Equal(Encoding.UTF8.GetString(report), Get("WebDesignerHandler/WebDesignerHandler/GetProject/" + id).Body);
			byte[] project = Encoding.UTF8.GetBytes("a project\n");
			string uploaded = null;
			// The handler keeps the ReportPath the server reports; the event is static, so it is
			// removed in finally to keep it from other tests.
			EventHandler<UploadCompleteEventArgs> onUpload = (sender, e) => uploaded = e.ReportPath;
			WebDesignerConfig.OnUploadComplete += onUpload;
			try
			{
				// The base64 text is posted as a JSON string.
				Assert.Equal(HttpStatusCode.OK, Post("WebDesignerHandler/WebDesignerHandler/Upload/" + id, Convert.ToBase64String(project)).Status);
			}
			finally
			{
				WebDesignerConfig.OnUploadComplete -= onUpload;
			}
			// The upload goes to the session's project file, the path the event reported.
			Assert.Equal(WebDesignerConfig.ClientManager.GetClientInstance(id, null).ProjectFile, uploaded);
			Assert.Equal("a project\n", Get("WebDesignerHandler/WebDesignerHandler/GetProject/" + id).Body);
			Assert.Equal(Convert.ToBase64String(project), Get("WebDesignerHandler/WebDesignerHandler/GetFile/" + id + "?fileName=report.lst").Body);
			string jobState = Path.Combine(TestData.NewFolder(), "job.state");
			File.WriteAllText(jobState, "a job state");
			// Setting the session's job state file directly lets GetJobState be tested without a
			// designer producing one.
			WebDesignerConfig.ClientManager.GetClientInstance(id, null).SavedJobStateFile = jobState;
			Assert.Equal("a job state", Get("WebDesignerHandler/WebDesignerHandler/GetJobState/" + id).Body);
		}

		[Fact]
		public void RepositoryItemsAreStoredListedLoadedAndDeleted()
		{
			string repository = "WebDesignerHandler/WebDesignerRepository/";
			string id = (string)StartDesigner()["Instance"];
			// A new GUID per run gives an item id that no earlier store has used.
			string item = "repository://{" + Guid.NewGuid() + "}";
			// Escaped because the id holds "://" and braces.
			string query = "?repoItemID=" + Uri.EscapeDataString(item);
			// Newtonsoft writes the byte array as base64 inside this JSON body.
			var stored = Post(repository + "StoreItemContent/" + id, new { InternalID = item, Descriptor = "Report", Type = "LST", LastModificationUTC = DateTime.UtcNow, Payload = new byte[] { 1, 2, 3 } });
			Assert.Equal(HttpStatusCode.OK, stored.Status);

			var items = JArray.Parse(Get(repository + "GetItems/" + id).Body);
			// After one store the listing holds exactly this item, checked by id, descriptor and
			// type.
			Assert.Equal(new[] { item + " Report LST" }, items.Select(i => i["InternalID"] + " " + i["Descriptor"] + " " + i["Type"]));
			Assert.Equal("Report", (string)JObject.Parse(Get(repository + "GetItemMetadata/" + id + query).Body)["Descriptor"]);
			// LoadItemContent answers the raw payload bytes, so the body is read as bytes, not
			// text.
			using (var response = Http.GetAsync(_baseUrl + repository + "LoadItemContent/" + id + query).Result)
				Assert.Equal(new byte[] { 1, 2, 3 }, response.Content.ReadAsByteArrayAsync().Result);

			// Asking for the lock reports WasLocked true the first time and false while the lock
			// is already held.
			Assert.True((bool)JObject.Parse(Post(repository + "SetLockState/" + id + query, new { AquireLock = true }).Body)["WasLocked"]);
			Assert.False((bool)JObject.Parse(Post(repository + "SetLockState/" + id + query, new { AquireLock = true }).Body)["WasLocked"]);
			Assert.Equal(HttpStatusCode.OK, Post(repository + "SetLockState/" + id + query, new { AquireLock = false }).Status);

			// An empty JSON object is enough as a body; after the delete the listing is the empty
			// array.
			Assert.Equal(HttpStatusCode.OK, Post(repository + "DeleteItem/" + id + query, new { }).Status);
			Assert.Equal("[]", Get(repository + "GetItems/" + id).Body);
		}

		/// <summary>
		/// Wraps a single table in a new DataSet so a test can assign it to _data.
		/// </summary>
		private static DataSet OneTable(DataTable table)
		{
			var data = new DataSet();
			data.Tables.Add(table);
			return data;
		}

		[Fact]
		public void UnknownOrUsedUpInstanceIdsAnswerAsTheCodeSays()
		{
			string handler = "WebDesignerHandler/WebDesignerHandler/", repository = "WebDesignerHandler/WebDesignerRepository/";
			string id = (string)StartDesigner()["Instance"], unknown = Guid.NewGuid().ToString();
			Assert.Equal(HttpStatusCode.OK, Get(handler + "TryConnection").Status);
			// The config can be fetched once: after StartDesigner has read it, the same id answers
			// Gone like an unknown one.
			Assert.Equal(HttpStatusCode.Gone, Get(handler + "GetClientConfig/" + id).Status);
			Assert.Equal(HttpStatusCode.Gone, Get(handler + "GetClientConfig/" + unknown).Status);
			Assert.Equal(HttpStatusCode.Gone, Get(handler + "GetProject/" + unknown).Status);
			// No job state has been saved for this session, so GetJobState answers Gone.
			Assert.Equal(HttpStatusCode.Gone, Get(handler + "GetJobState/" + id).Status);
			Assert.Equal(HttpStatusCode.Gone, Post(handler + "Upload/" + unknown, "AA==").Status);
			// With a known id, an empty body is a bad request rather than Gone.
			Assert.Equal(HttpStatusCode.BadRequest, Post(handler + "Upload/" + id, "").Status);
			// An id that is not a GUID is a bad request; a well-formed but unknown one is Gone.
			Assert.Equal(HttpStatusCode.BadRequest, Get(handler + "RenewInstanceLifetime/no-guid").Status);
			Assert.Equal(HttpStatusCode.Gone, Get(handler + "RenewInstanceLifetime/" + unknown).Status);
			Assert.Equal(HttpStatusCode.OK, Get(handler + "RenewInstanceLifetime/" + id).Status);
			Assert.Equal(HttpStatusCode.BadRequest, Get(repository + "GetItems/no-guid").Status);
			Assert.Equal(HttpStatusCode.Gone, Get(repository + "GetItems/" + unknown).Status);
			Assert.Equal(HttpStatusCode.Gone, Post(repository + "StoreItemContent/" + unknown, new { InternalID = "repository://{" + Guid.NewGuid() + "}", Payload = new byte[1] }).Status);
			// Here the WebDesigner controller answers an unknown instance with BadRequest, not
			// Gone.
			Assert.Equal(HttpStatusCode.BadRequest, Get("WebDesigner/WebDesigner/GetDatasourcePreparationData/" + unknown + "/_").Status);
		}

		[Fact]
		public void RequestsOfOneSessionAtOnceKeepEachOthersObjects()
		{
			string id = (string)StartDesigner()["Instance"];
			string[] answers;
			using (var http = new HttpClient(new HttpClientHandler { MaxConnectionsPerServer = 32 }))
				answers = System.Threading.Tasks.Task.WhenAll(Enumerable.Range(0, 200).Select(i => http.GetStringAsync(_baseUrl + "WebDesigner/WebDesigner/GetDatasourcePreparationData/" + id + "/_"))).Result;
			// Each answer's first table GUID ("TG") must still resolve afterwards, so no request
			// may overwrite the table objects another one registered.
			Assert.All(answers, answer => Assert.Equal(HttpStatusCode.OK, Get("WebDesigner/WebDesigner/GetSchemaRowAndSortDescription/" + id + "/" + JObject.Parse(answer)["t"][0]["TG"]).Status));
		}

		[Fact]
		public void TheDesignerCountsAsStartedOnceItReportedSuccess()
		{
			string handler = "WebDesignerHandler/WebDesignerHandler/";
			string id = (string)StartDesigner()["Instance"], unknown = Guid.NewGuid().ToString();
			// "False" until the designer reports success for this id.
			Assert.Equal("False", Get(handler + "CheckDesignerIsStarted/" + id).Body);
			Get(handler + "SetDesignerGUIDToSuccessful/" + id);
			// Reporting success for an unknown id does not make that id count as started.
			Get(handler + "SetDesignerGUIDToSuccessful/" + unknown);
			Assert.Equal("True", Get(handler + "CheckDesignerIsStarted/" + id).Body);
			Assert.Equal("False", Get(handler + "CheckDesignerIsStarted/" + unknown).Body);
		}

		[Fact]
		public void AClosedSessionsObjectsAreGoneFromTheServer()
		{
			var config = StartDesigner();
			string tableGuid;
			using (var provider = ClientProvider(config))
				tableGuid = ((SerializableClientTable)provider.Tables[0]).TableGuid;
			var schema = Get("WebDesigner/WebDesigner/GetSchemaRowAndSortDescription/" + config["Instance"] + "/" + tableGuid);
			// The closed session's table GUID no longer resolves, and the error body does not echo
			// the action's name.
			Assert.Equal(HttpStatusCode.BadRequest, schema.Status);
			Assert.DoesNotContain("GetSchemaRowAndSortDescription", schema.Body);
		}

		[Fact]
		public void TablesSortAndGiveChildTablesAndParentRowsOfTheirRelation()
		{
			using (var provider = ClientProvider(StartDesigner()))
			{
				IDataProvider data = provider;
				ITableRelation relation = data.GetRelation("Customers2Orders");
				Assert.Equal("Customers Orders", relation.ParentTableName + " " + relation.ChildTableName);
				ITable customers = data.GetTable("Customers");
				// The second sort description sorts by CustomerID descending.
				Assert.Equal("CustomerID [-]|CustomerID DESC|CustomerID [-]", customers.SortDescriptions[1]);
				customers.ApplySort(customers.SortDescriptions[1]);
				// After the descending sort, Beta (2) comes before Alpha (1).
				Assert.Equal(new object[] { "Beta", "Alpha" }, customers.Rows.Select(row => row.Columns[1].Content));
				ITableRow beta = data.GetTable("Customers").Rows.Last();
				// The child table of Beta's row through the relation holds only order 20.
				Assert.Equal(new object[] { 20 }, beta.GetChildTable(relation).Rows.Select(row => row.Columns[0].Content));
				ITableRow order = data.GetTable("Orders").Rows.First();
				// Order 10 belongs to customer 1, so its parent row is Alpha.
				Assert.Equal("Alpha", order.GetParentRow(relation).Columns[1].Content);
			}
		}

		[Fact]
		public void RowsComeInPagesUntilTheServerHasNoMore()
		{
			var numbers = new DataTable("Numbers");
			numbers.Columns.Add("N", typeof(int));
			// 10001 rows, so paging must go past a single page.
			for (int i = 0; i < 10001; i++)
				numbers.Rows.Add(i);
			_data = OneTable(numbers);
			var config = StartDesigner();
			using (var provider = ClientProvider(config))
			{
				var table = (SerializableClientTable)provider.GetTable("Numbers");
				// Enumerating the client table fetches page after page until the server reports no
				// more rows.
				Assert.Equal(10001, table.Rows.Count());
				// one row a page: the flag "mr" stays set while rows may follow
				string page = "WebDesigner/WebDesigner/GetNextRowsForTable/" + config["Instance"] + "/" + table.TableGuid + "/onebyone/False";
				// Each call fetches one row through the "onebyone" page route and returns its
				// first column's value and the "mr" flag, e.g. "0 True".
				Func<string> nextPage = () => { var rows = JObject.Parse(Post(page, new { }).Body); return rows["r"][0]["Columns"][0]["c"] + " " + rows["mr"]; };
				Assert.Equal("0 True", nextPage());
				// The second request continues where the first stopped, with row 1.
				Assert.Equal("1 True", nextPage());
			}
		}

		[Fact]
		public void ColumnTypesAndValuesKeepTheirTypesAcrossTheWire()
		{
			var table = new DataTable("All");
			// a type that no assembly name loads, only the loaded assemblies know it
			Type emitted = System.Reflection.Emit.AssemblyBuilder.DefineDynamicAssembly(new System.Reflection.AssemblyName("Emitted"), System.Reflection.Emit.AssemblyBuilderAccess.Run)
				.DefineDynamicModule("Emitted").DefineType("Emitted.Point", System.Reflection.TypeAttributes.Public).CreateType();
			// One value each of 16 types, the last of which is the emitted type.
			object[] values = { "text", (short)-2, 3, 4L, 5.5, new DateTime(2024, 2, 29, 13, 14, 15), new byte[] { 1, 2 }, true, 6.25m, Guid.NewGuid(), (byte)7, 8.5f, TimeSpan.FromMinutes(90), IPAddress.Parse("10.1.2.3"), 'x', Activator.CreateInstance(emitted) };
			foreach (object value in values)
				table.Columns.Add("C" + table.Columns.Count, value.GetType());
			table.Rows.Add(values);
			_data = OneTable(table);
			using (var provider = ClientProvider(StartDesigner()))
			{
				ITable all = provider.GetTable("All");
				// All 16 column types, the emitted one included, come back as the same Type
				// objects.
				Assert.Equal(values.Select(value => value.GetType()), all.SchemaRow.Columns.Select(column => column.DataType));
				// Only the first 14 contents are compared, so the char and the emitted object's
				// contents are not checked.
				Assert.Equal(values.Take(14), all.Rows.Single().Columns.Take(14).Select(column => column.Content));
			}
		}

		[Fact]
		public void TheLaunchLinkCarriesTheSignInOfTheAuthenticationMode()
		{
			// Starts a designer as the given user with the given Cookie header and returns the
			// status name on failure, else the launch info's mode and its cookies as "name=value
			// path" joined by ";".
			Func<string, string, string> launch = (user, cookie) =>
			{
				var request = new HttpRequestMessage(HttpMethod.Get, _baseUrl + "StartDesigner");
				request.Headers.Add("User", user);
				if (cookie != null)
					request.Headers.Add("Cookie", cookie);
				using (var response = Http.SendAsync(request).Result)
				{
					if (response.StatusCode != HttpStatusCode.OK)
						return response.StatusCode.ToString();
					var info = JObject.Parse(Uri.UnescapeDataString(response.Content.ReadAsStringAsync().Result.Substring(WebDesignerConfig.WEBDESIGNER_CUSTOM_PROTOCOL.Length)));
					return (WebDesignerAuthenticationModes)(int)info["AuthMode"] + " " + string.Join(";", (info["CookiesToSet"] ?? new JArray()).Select(c => c["CookieName"] + "=" + c["CookieValue"] + " " + c["CookiePath"]));
				}
			};
			try
			{
				WebDesignerConfig.AuthenticationMode = WebDesignerAuthenticationModes.Automatic;
				// In Automatic mode an anonymous launch fails with a server error.
				Assert.Equal("InternalServerError", Get("StartDesigner").Status.ToString());
				// A signed-in name gives Forms mode and passes the auth cookie on with path "/".
				Assert.Equal("Forms .AspNetCore.Cookies=f1 /", launch("ann", ".AspNetCore.Cookies=f1"));
				// A Windows sign-in gives Windows mode and no cookies to set.
				Assert.Equal("Windows ", launch("windows", null));
				WebDesignerConfig.AuthenticationMode = WebDesignerAuthenticationModes.AspNetIdentityOrOWIN;
				Assert.Equal("AspNetIdentityOrOWIN .AspNetCore.ApplicationCookie=a1 /", launch("ann", ".AspNetCore.ApplicationCookie=a1"));
				// the session cookie reaches the designer's routes, not only the launching page
				WebDesignerConfig.EnableSessionState = true;
				// With session state on, the session cookie is passed on as well, after the auth
				// cookie.
				Assert.Equal("AspNetIdentityOrOWIN .AspNetCore.ApplicationCookie=a1 /;ASP.NET_SessionId=s1 /", launch("ann", ".AspNetCore.ApplicationCookie=a1; ASP.NET_SessionId=s1"));
			}
			finally
			{
				// The settings are static, so they are reset even when an assertion fails, before
				// other tests run.
				WebDesignerConfig.AuthenticationMode = WebDesignerAuthenticationModes.None;
				WebDesignerConfig.EnableSessionState = false;
			}
		}

		[Fact]
		public void TableOptionsAndDatasourceParametersReachTheServersTable()
		{
			using (var connection = new NpgsqlConnection(TestData.PostgreSqlConnectionString))
			{
				connection.Open();
				// The schema is dropped and rebuilt on every run, giving two rows for DE (both
				// "red") and one for FR.
				new NpgsqlCommand(@"DROP SCHEMA IF EXISTS ll24_web CASCADE; CREATE SCHEMA ll24_web; CREATE TABLE ll24_web.colors (name text, country text);
INSERT INTO ll24_web.colors VALUES ('red', 'DE'), ('red', 'DE'), ('blue', 'FR');", connection).ExecuteNonQuery();
			}
			var command = new NpgsqlCommand("SELECT name FROM ll24_web.colors WHERE country = @country", new NpgsqlConnection(TestData.PostgreSqlConnectionString));
			// The parameter's value "{{Country=DE}}" reaches the designer as the parameter Country
			// with default DE, as asserted below.
			command.Parameters.AddWithValue("country", "{{Country=DE}}");
			var sql = new DbCommandSetDataProvider();
			sql.AddCommand(command, "colors");
			_provider = sql;
			using (var provider = ClientProvider(StartDesigner()))
			{
				// Each call fetches the table anew, applies the given options and joins the first
				// column's values, e.g. "red,red".
				Func<Action<ISupportTableOptions>, string> names = setUp =>
				{
					var table = ((IDataProvider)provider).GetTable("colors");
					setUp((ISupportTableOptions)table);
					return string.Join(",", table.Rows.Select(row => row.Columns[0].Content));
				};
				Assert.Equal("red,red", names(table => { }));
				// DistinctQuery collapses the two "red" rows into one.
				Assert.Equal("red", names(table => table.SetOption(TableOption.DistinctQuery, true)));
				Assert.Equal("red,red", names(table => table.SetOption(TableOption.DistinctQuery, false)));
				// MaximumRowCount 1 keeps one row.
				Assert.Equal("red", names(table => table.SetOption(TableOption.MaximumRowCount, 1)));
				// options sent at once by their ids: the server's table answers
				var fresh = (ISupportTableOptions)((IDataProvider)provider).GetTable("colors");
				object distinct = null;
				Assert.True(fresh.GetOption(TableOption.DistinctQuery, ref distinct));
				// A fresh table reports DistinctQuery as false.
				Assert.Equal(false, distinct);
				// The server's table does not accept this option, so SetOption returns false.
				Assert.False(fresh.SetOption(TableOption.DATAPROVIDER_TABLE_OPTION_USE_MAXIMAL_NEEDED_COLUMN_LENGTH, 1));
				Assert.False(((IVolatileTable)fresh).NeedsRefresh);

				var binder = ((ISupportsParameters)provider).ParameterBinder;
				Assert.Equal("Country=DE", string.Join(";", binder.GetParameters().Select(p => p.Name + "=" + p.DefaultValue)));
				// Once Country is FR, the query yields the single FR row.
				binder.UpdateParameterValues(new Dictionary<string, object> { ["Country"] = "FR" });
				Assert.Equal("blue", names(table => { }));
			}
		}

		[Fact]
		public void AnswersAreGzippedForACallerThatAcceptsIt()
		{
			string id = (string)StartDesigner()["Instance"];
			var request = new HttpRequestMessage(HttpMethod.Get, _baseUrl + "WebDesigner/WebDesigner/GetDatasourcePreparationData/" + id + "/_");
			// Without this header the answer would be read as plain text; with it the body must be
			// gunzipped.
			request.Headers.Add("Accept-Encoding", "gzip");
			using (var response = Http.SendAsync(request).Result)
			using (var text = new StreamReader(new System.IO.Compression.GZipStream(response.Content.ReadAsStreamAsync().Result, System.IO.Compression.CompressionMode.Decompress)))
			{
				Assert.Equal("gzip", response.Content.Headers.ContentEncoding.Single());
				// The decompressed answer lists the tables by name ("TN") in the DataSet's order.
				Assert.Equal(new[] { "Customers", "Orders" }, JObject.Parse(text.ReadToEnd())["t"].Select(table => (string)table["TN"]));
			}
		}
	}
}
