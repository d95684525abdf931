/*
 * Runs DbCommandSetDataProvider against PostgreSQL. CreateTables builds the ll24_sql schema with
 * three customers and four orders, and a Lazy makes every command from Sql wait until that has
 * run. Shop registers the customers and orders queries and their customerid relation, with an
 * optional setUp before the first command. Tests then print through Export, or use the provider
 * through IDataProvider, ISupportsParameters, ISupportNativeAggregateFunctions, IAdvancedFiltering
 * and ISchemaProvider. They check rows, sorting, filtering, parent and child lookups, report
 * parameters, native aggregates and the SQL sent, which ExecuteDbCommand handlers capture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using evrilix.ListLabel24.DataProviders;
using evrilix.ListLabel24.Dom;
using Npgsql;
using Xunit;

namespace evrilix.ListLabel24.Tests
{
	/// <summary>
	/// The SQL provider over a real PostgreSQL server. The connection string is read from the environment
	/// variable LL24_PG; the tables live in the schema ll24_sql, which each run creates anew.
	/// </summary>
	public class SqlProviderTests
	{
		/// <summary>
		/// The Lazy runs CreateTables at most once per process, with the default thread-safe mode,
		/// so every test shares one set of tables.
		/// </summary>
		private static readonly Lazy<bool> Created = new Lazy<bool>(CreateTables);

		private static bool CreateTables()
		{
			using (var connection = new NpgsqlConnection(TestData.PostgreSqlConnectionString))
			{
				connection.Open();
				// Dropping the schema with CASCADE and recreating it gives every run the same
				// rows. The order totals sum to 99.5 + 12 + 7.25 + 1 = 119.75, and order 30 has a
				// NULL customerid.
				using (var command = new NpgsqlCommand(@"DROP SCHEMA IF EXISTS ll24_sql CASCADE; CREATE SCHEMA ll24_sql;
CREATE TABLE ll24_sql.customers (customerid int PRIMARY KEY, name text, country text);
CREATE TABLE ll24_sql.orders (orderid int PRIMARY KEY, customerid int, total numeric(9,2));
INSERT INTO ll24_sql.customers VALUES (1, 'Alpha', 'DE'), (2, 'Beta', 'FR'), (3, 'gamma', 'DE');
INSERT INTO ll24_sql.orders VALUES (10, 1, 99.5), (11, 1, 12), (20, 2, 7.25), (30, NULL, 1);", connection))
					command.ExecuteNonQuery();
			}
			// Sql asserts this true value. If CreateTables throws, the Lazy caches the exception
			// and rethrows it on every later Value.
			return true;
		}

		private static NpgsqlCommand Sql(string sql)
		{
			Assert.True(Created.Value);
			// Each command gets its own new connection, which is not opened here.
			return new NpgsqlCommand(sql, new NpgsqlConnection(TestData.PostgreSqlConnectionString));
		}

		/// <summary>Customers and their orders, related by customerid.</summary>
		private static DbCommandSetDataProvider Shop(Action<DbCommandSetDataProvider> setUp = null)
		{
			// setUp runs before any command is added, so handlers such as ExecuteDbCommand are
			// attached before the provider can send a query.
			var provider = new DbCommandSetDataProvider();
			setUp?.Invoke(provider);
			provider.AddCommand(Sql("SELECT * FROM ll24_sql.customers"), "customers");
			provider.AddCommand(Sql("SELECT orderid, customerid, total FROM ll24_sql.orders"), "orders");
			// Relates customers.customerid to orders.customerid. Order 30, with a NULL key, has no
			// parent, and customer 3 has no orders.
			provider.AddRelation("customers2orders", "customers", "orders", "customerid", "customerid");
			return provider;
		}

		private static string Export(object dataSource, Action<ListLabel, string> beforePrint = null)
		{
			string folder = TestData.NewFolder();
			string file = Path.Combine(folder, "report.lst");
			using (var ll = TestData.Exporting(dataSource, folder))
			{
				// beforePrint receives the component and the project path, so it can design and
				// edit the project before Print reads it.
				beforePrint?.Invoke(ll, file);
				ll.Print(LlProject.List, file, false, LlPrintMode.Export);
			}
			return File.ReadAllText(Path.Combine(folder, "out.txt"));
		}

		/// <summary>
		/// Finds the column by name in each row (First throws if it is missing) and joins the
		/// contents with commas. Converting with the invariant culture keeps 99.50 the same under
		/// any locale.
		/// </summary>
		private static string Values(IEnumerable<ITableRow> rows, string column) =>
			string.Join(",", rows.Select(r => Convert.ToString(r.Columns.First(c => c.ColumnName == column).Content, System.Globalization.CultureInfo.InvariantCulture)));

		[Fact]
		public void PrintsEachCustomerWithItsOwnOrders()
		{
			using (var provider = Shop())
			{
				// numeric(9,2) prints with two decimals (99.50, 12.00). Customer 3 has no
				// sub-table, and order 30 appears under no customer.
				Assert.Equal("customerid\tname\tcountry\n1\tAlpha\tDE\n  orderid\tcustomerid\ttotal\n  10\t1\t99.50\n  11\t1\t12.00\n"
					+ "2\tBeta\tFR\n  orderid\tcustomerid\ttotal\n  20\t2\t7.25\n3\tgamma\tDE\n", Export(provider));
			}
		}

		[Fact]
		public void TablesGiveTheirRowsCountsSortedFilteredChildAndParentRows()
		{
			using (var provider = Shop())
			{
				IDataProvider data = provider;
				ITable customers = data.GetTable("customers");
				Assert.Equal(3, customers.Count);
				Assert.Equal("Alpha,Beta,gamma", Values(customers.Rows, "name"));

				customers.ApplySort("name DESC");
				Assert.Equal("gamma,Beta,Alpha", Values(customers.Rows, "name"));
				// The filter applies on top of the sort, so the German customers stay in
				// descending order, and Count drops from 3 to 2.
				customers.ApplyFilter("country = 'DE'");
				Assert.Equal("gamma,Alpha", Values(customers.Rows, "name"));
				Assert.Equal(2, customers.Count);

				ITableRelation relation = data.GetRelation("customers2orders");
				// After the sort and the filter, the last row is Alpha.
				ITableRow alpha = customers.Rows.Last();
				// Alpha's customerid is 1, so its child table holds only orders 10 and 11.
				ITable orders = alpha.GetChildTable(relation);
				Assert.Equal("10,11", Values(orders.Rows, "orderid"));
				Assert.Equal(2, orders.Count);

				// Columns[0] is orderid, the first column the orders query selects.
				ITableRow order20 = data.GetTable("orders").Rows.First(r => Convert.ToInt32(r.Columns[0].Content) == 20);
				// Order 20 has customerid 2, whose parent row is Beta.
				Assert.Equal("Beta", Values(new[] { order20.GetParentRow(relation) }, "name"));
			}
		}

		[Fact]
		public void AParameterOfTheCommandBecomesAReportParameterWhoseValueSelectsTheRows()
		{
			var command = Sql("SELECT name FROM ll24_sql.customers WHERE country = @country");
			// The value {{Country=DE}} turns the SQL parameter into a report parameter named
			// Country with default DE, as the asserts below show.
			command.Parameters.AddWithValue("country", "{{Country=DE}}");
			var provider = new DbCommandSetDataProvider();
			provider.AddCommand(command, "customers");
			using (provider)
			{
				string text = Export(provider, (ll, file) =>
				{
					ll.Design(LlProject.List, file);
					using (var project = new ProjectList(ll))
					{
						project.Open(file);
						ReportParameter country = project.ReportParameters[0];
						// The identifier takes an @ and the capital C from the value's name, not
						// from the SQL parameter name country.
						Assert.Equal("@Country", country.Identifier);
						Assert.Equal("\"DE\"", country.DefaultValues.Data);
						// With the default changed to FR and saved, the print selects only Beta,
						// the one French customer.
						country.DefaultValues.Data = "\"FR\"";
						project.Save();
					}
				});
				Assert.Equal("name\nBeta\n", text);
			}
		}

		[Fact]
		public void AParameterOfTwoCommandsIsListedOnceAndValuesBeforeAnyBindingChangeNothing()
		{
			using (var provider = new DbCommandSetDataProvider())
			{
				IParameterBinder binder = ((ISupportsParameters)provider).ParameterBinder;
				// Country=FR is passed before any command has declared Country.
				binder.UpdateParameterValues(new Dictionary<string, object> { { "Country", "FR" } });
				// Both tables run the same parameterised query. GetTable makes the provider take
				// up each command's parameters.
				foreach (string table in new[] { "customers", "others" })
				{
					var command = Sql("SELECT name FROM ll24_sql.customers WHERE country = @country");
					command.Parameters.AddWithValue("country", "{{Country=DE}}");
					provider.AddCommand(command, table);
					((IDataProvider)provider).GetTable(table);
				}
				// Both commands declare Country, yet GetParameters lists it only once.
				Assert.Equal("Country", binder.GetParameters().Single().Name);
			}
		}

		[Fact]
		public void TheDatabaseComputesNativeAggregatesOfATableAndOfAParentsChildren()
		{
			using (var provider = Shop())
			{
				IDataProvider data = provider;
				ITable table = data.GetTable("orders");
				var orders = (ISupportNativeAggregateFunctions)table;
				Assert.True(orders.SupportsNativeAggregateFunction(NativeAggregateFunction.Sum));
				// The sum covers the whole table, order 30 included: 99.5 + 12 + 7.25 + 1 =
				// 119.75.
				Assert.Equal(119.75m, orders.ExecuteNativeAggregateFunction(Args(NativeAggregateFunction.Sum, "\"total\"")));
				// The result is 3, not 4, because SQL COUNT(column) skips the NULL customerid of
				// order 30.
				Assert.Equal(3L, orders.ExecuteNativeAggregateFunction(Args(NativeAggregateFunction.Count, "\"customerid\"", true)));

				// the filter of the call, made of parts the table translated, with its constants as parameters
				var filtering = (IAdvancedFiltering)table;
				object field = null, constant = 0, comparison = null;
				// The field orders.total becomes the quoted column "total", as the filter asserted
				// below shows.
				string total = (string)filtering.TranslateFilterSyntax(LlExpressionPart.Field, ref field, 1, new object[] { "orders.total" });
				// The number 10 becomes the parameter marker @LLFP0 instead of a literal.
				string marker = (string)filtering.TranslateFilterSyntax(LlExpressionPart.Number, ref constant, 1, new object[] { 10 });
				string filter = (string)filtering.TranslateFilterSyntax(LlExpressionPart.RelationGreaterThan, ref comparison, 2, new object[] { total, marker });
				Assert.Equal("(\"total\" > @LLFP0)", filter);
				// With 10 bound to @LLFP0, only 99.5 and 12 exceed it, so the sum is 111.5.
				Assert.Equal(111.5m, orders.ExecuteNativeAggregateFunction(Args(NativeAggregateFunction.Sum, total, false, filter, 10)));
				// The misspelled column totl must fail the syntax check, and ErrorText must name
				// it.
				var check = new CheckNativeAggregateFunctionSyntaxArguments(NativeAggregateFunction.Sum, "orders", "\"totl\"", new string[0], false, null, null, null, null, null);
				Assert.False(orders.CheckNativeAggregateFunctionSyntax(check));
				Assert.Contains("totl", check.ErrorText);

				ITableRow alpha = data.GetTable("customers").Rows.First();
				var alphasOrders = (ISupportNativeAggregateFunctions)alpha.GetChildTable(data.GetRelation("customers2orders"));
				// Alpha's child table aggregates only orders 10 and 11: the sum is 99.5 + 12 =
				// 111.5 and the max is 99.5.
				Assert.Equal(111.5m, alphasOrders.ExecuteNativeAggregateFunction(Args(NativeAggregateFunction.Sum, "\"total\"")));
				Assert.Equal(99.5m, alphasOrders.ExecuteNativeAggregateFunction(Args(NativeAggregateFunction.Max, "\"total\"")));
			}
		}

		/// <summary>
		/// Every call targets the orders table; values supplies the values bound to the filter's
		/// markers.
		/// </summary>
		private static ExecuteNativeAggregateFunctionArguments Args(NativeAggregateFunction function, string expression, bool forceTotalRow = false, string filter = null, params object[] values) =>
			new ExecuteNativeAggregateFunctionArguments(function, "orders", expression, new string[0], forceTotalRow, filter, values, null, null, null);

		/// <summary>The orders of the first customer through the relation, and the SQL that read them.</summary>
		private static string ChildQuery(string delimiters, string markers, out string sql)
		{
			// Each query overwrites last, so after the child rows are read it holds the child
			// query's text.
			string last = null;
			using (var provider = new DbCommandSetDataProvider())
			{
				provider.ExecuteDbCommand += (sender, e) => last = e.Command.CommandText;
				// delimiters is a format with {0} for identifiers and markers one for parameter
				// names; null means no format is given.
				provider.AddCommand(Sql("SELECT * FROM ll24_sql.customers"), "customers", delimiters, markers);
				provider.AddCommand(Sql("SELECT * FROM ll24_sql.orders"), "orders", delimiters, markers);
				provider.AddRelation("customers2orders", "customers", "orders", "customerid", "customerid");
				IDataProvider data = provider;
				string ids = Values(data.GetTable("customers").Rows.First().GetChildTable(data.GetRelation("customers2orders")).Rows, "orderid");
				sql = last;
				return ids;
			}
		}

		[Fact]
		public void IdentifiersAreDelimitedAndParametersMarkedInTheFormatOfTheCommand()
		{
			string sql;
			// detected for the connection, also when no delimiter format is given
			Assert.Equal("10,11", ChildQuery("\"{0}\"", null, out sql));
			// The command is wrapped as a subquery aliased LL_T and filtered by the parent's key,
			// bound as parameter LLK0.
			Assert.EndsWith(") LL_T WHERE \"customerid\" = @LLK0", sql);
			// With no formats given, double quotes and @ still come out, detected from the
			// connection.
			Assert.Equal("10,11", ChildQuery(null, null, out sql));
			Assert.EndsWith(") LL_T WHERE \"customerid\" = @LLK0", sql);
			// given by the caller
			Assert.Equal("10,11", ChildQuery("{0}", ":{0}", out sql));
			// The caller's {0} leaves identifiers unquoted, and :{0} marks parameters with a
			// colon.
			Assert.EndsWith(") LL_T WHERE customerid = :LLK0", sql);
		}

		[Fact]
		public void TheTableOfACommandIsReadFromItsFromClauseWithoutTheAlias()
		{
			using (var provider = new DbCommandSetDataProvider())
			{
				// For a derived table the schema is empty and the physical name is its alias
				// german. For orders the alias o is dropped, leaving ll24_sql and orders.
				provider.AddCommand(Sql("SELECT * FROM (SELECT * FROM ll24_sql.customers WHERE country = 'DE') AS german"), "customers");
				provider.AddCommand(Sql("SELECT o.orderid, o.customerid, o.total AS amount FROM ll24_sql.orders AS o"), "orders");
				// The quoted schema and table lose their quotes, and the alias c is dropped.
				provider.AddCommand(Sql("SELECT * FROM \"ll24_sql\".\"customers\" c WHERE c.country = 'FR'"), "french");
				provider.AddRelation("customers2orders", "customers", "orders", "customerid", "customerid");
				provider.AddRelation("french2orders", "french", "orders", "customerid", "customerid");
				IDataProvider data = provider;
				var relation = (ISchemaProvider)data.GetRelation("customers2orders");
				Assert.Equal("|german|ll24_sql|orders", relation.ParentTableSchema + "|" + relation.PhysicalParentTableName + "|" + relation.ChildTableSchema + "|" + relation.PhysicalChildTableName);
				relation = (ISchemaProvider)data.GetRelation("french2orders");
				Assert.Equal("ll24_sql|customers", relation.ParentTableSchema + "|" + relation.PhysicalParentTableName);
				Assert.Equal("10,11", Values(data.GetTable("customers").Rows.First().GetChildTable(data.GetRelation("customers2orders")).Rows, "orderid"));
				// The column alias amount is the column name the rows carry.
				Assert.Equal("99.50,12.00", Values(data.GetTable("orders").Rows.Take(2), "amount"));
			}
		}

		[Fact]
		public void SchemaPrefixedTablesAreRelatedByTheirRegisteredOrTheirPlainNames()
		{
			foreach (bool registeredNames in new[] { true, false })
			{
				// PrefixTableNameWithSchema names the tables ll24_sql.customers and
				// ll24_sql.orders.
				using (var provider = new DbCommandSetDataProvider { PrefixTableNameWithSchema = true })
				{
					provider.AddCommand(Sql("SELECT * FROM ll24_sql.customers"), "customers");
					provider.AddCommand(Sql("SELECT * FROM ll24_sql.orders"), "orders");
					// The relation is given either by the prefixed names or by the plain names
					// plus both schemas, and both ways must give the same relation.
					if (registeredNames)
						provider.AddRelation("customers2orders", "ll24_sql.customers", "ll24_sql.orders", "customerid", "customerid");
					else
						provider.AddRelation("customers2orders", "customers", "orders", "customerid", "customerid", "ll24_sql", "ll24_sql");
					IDataProvider data = provider;
					Assert.Equal(new[] { "ll24_sql.customers", "ll24_sql.orders" }, data.Tables.Select(t => t.TableName));
					ITableRelation relation = data.GetRelation("customers2orders");
					Assert.Equal("ll24_sql.customers ll24_sql.orders", relation.ParentTableName + " " + relation.ChildTableName);
					// The second customer, Beta, has only order 20.
					Assert.Equal("20", Values(data.GetTable("ll24_sql.customers").Rows.ElementAt(1).GetChildTable(relation).Rows, "orderid"));
				}
			}
		}

		[Fact]
		public void AParentRowIsQueriedByTheChildsKeyAsParameterAndANullKeyHasNone()
		{
			var sql = new List<string>();
			// Logs each query with its parameter names and values, so the keys sent can be
			// checked.
			using (var provider = Shop(p => p.ExecuteDbCommand += (sender, e) => sql.Add(e.Command.CommandText + " " + string.Join(",", e.Command.Parameters.Cast<NpgsqlParameter>().Select(x => x.ParameterName + "=" + x.Value)))))
			{
				IDataProvider data = provider;
				ITableRelation relation = data.GetRelation("customers2orders");
				List<ITableRow> orders = data.GetTable("orders").Rows.ToList();
				// Orders 10, 11 and 20 have customerids 1, 1 and 2, so the last lookup binds key
				// 2.
				Assert.Equal("Alpha,Alpha,Beta", Values(orders.Take(3).Select(o => o.GetParentRow(relation)), "name"));
				Assert.EndsWith(") LL_T WHERE \"customerid\" = @LLK0 @LLK0=2", sql.Last());
				int queries = sql.Count;
				// Order 30's NULL key returns null without a query, so the log count stays the
				// same.
				Assert.Null(orders[3].GetParentRow(relation));
				Assert.Equal(queries, sql.Count);
			}
		}

		[Fact]
		public void ADrilldownInThePreviewPrintsTheChildrenOfTheKeyBoundAsParameter()
		{
			var sql = new List<string>();
			string folder = TestData.NewFolder();
			// The variable is set only for this print and cleared in finally, so other tests run
			// without it.
			Environment.SetEnvironmentVariable("LL24_STANDIN_ACTIONS", "drilldown:customers2orders=1");
			try
			{
				using (var provider = Shop(p => p.ExecuteDbCommand += (sender, e) => sql.Add(e.Command.CommandText + " " + string.Join(",", e.Command.Parameters.Cast<NpgsqlParameter>().Select(x => x.ParameterName + "=" + x.Value)))))
				using (var ll = TestData.Exporting(provider, folder))
				{
					ll.Print(LlProject.List, Path.Combine(folder, "report.lst"), false, LlPrintMode.Preview);
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("LL24_STANDIN_ACTIONS", null);
			}
			// The drilldown output for customer 1 holds only its orders 10 and 11.
			Assert.Equal("orderid\tcustomerid\ttotal\n10\t1\t99.50\n11\t1\t12.00\n", File.ReadAllText(Path.Combine(folder, "report-customers2orders.ll")));
			// The key reaches the drilldown query as the filter parameter LLFP0 with value 1, not
			// as a literal.
			Assert.Contains(sql, s => s.EndsWith(") LL_T WHERE ((\"customerid\" = @LLFP0)) @LLFP0=1"));
		}

		[Fact]
		public void MistakesTheProviderChecksForAreHarmless()
		{
			using (var provider = new DbCommandSetDataProvider())
			{
				provider.AddCommand(Sql("SELECT * FROM ll24_sql.customers"), "customers");
				// A quote inside a column name is refused with LL_BadDatabaseStructure_Exception.
				Assert.Throws<LL_BadDatabaseStructure_Exception>(() => provider.AddRelation("customers2orders", "customers", "orders", "customerid", "customer\"id"));
				// A table name containing a semicolon and quotes is refused the same way.
				Assert.Throws<LL_BadDatabaseStructure_Exception>(() => provider.AddCommand(Sql("SELECT * FROM ll24_sql.\"orders;\""), "orders"));
				// A relation to the unregistered suppliers table is accepted. Since the orders
				// command was refused, the print shows the customers alone.
				provider.AddRelation("customers2suppliers", "customers", "suppliers", "customerid", "customerid");
				Assert.Equal("customerid\tname\tcountry\n1\tAlpha\tDE\n2\tBeta\tFR\n3\tgamma\tDE\n", Export(provider));
				// no pattern: no validation
				provider.RegExForTableName = null;
				provider.AddCommand(Sql("SELECT * FROM ll24_sql.orders"), "orders");
				// With validation off, a column name containing a space and a semicolon passes
				// AddRelation.
				provider.AddRelation("customers2orders", "customers", "orders", "customerid", "customer id;");
			}
		}

		[Fact]
		public void NativeAggregatesOfAPrintedProjectAreComputedByTheDatabaseOverTheWholeTable()
		{
			using (var provider = Shop())
			{
				string text = Export(provider, (ll, file) =>
				{
					ll.Design(LlProject.List, file);
					using (var project = new ProjectList(ll))
					{
						project.Open(file);
						var customers = (SubItemTable)((ObjectReportContainer)project.Objects[0]).SubItems[0];
						CollectionTableFieldBases fields = ((SubItemTable)customers.SubItems[0]).Lines.Data[0].Fields;
						// These fields go on the order line, yet each aggregate covers the whole
						// table: 119.75, doubled 239.5, filtered 2 × (99.5 + 12) = 223, and a
						// count of 4 orderids.
						foreach (string aggregate in new[] { "NativeSum(orders.total)", "NativeSum(orders.total * 2)", "NativeSum(orders.total * 2, 'orders.total > 10')", "NativeCount(orders.orderid)" })
							fields.AddNewText().Contents = aggregate;
						project.Save();
					}
				});
				Assert.Equal("customerid\tname\tcountry\n1\tAlpha\tDE\n  orderid\tcustomerid\ttotal\n  10\t1\t99.50\t119.75\t239.5\t223\t4\n  11\t1\t12.00\t119.75\t239.5\t223\t4\n"
					+ "2\tBeta\tFR\n  orderid\tcustomerid\ttotal\n  20\t2\t7.25\t119.75\t239.5\t223\t4\n3\tgamma\tDE\n", text);
			}
		}

		[Fact]
		public void AListOfTheChildTableOnlyAChangedReportParameterAndAParentsAggregateOverItsChildTable()
		{
			using (var provider = Shop())
			{
				// orders only: the relation is passed with its parent table undeclared (DelayLoad);
				// the changed report parameter keeps the number type of its default (7.25 < 20)
				string text = Export(provider, (ll, file) =>
				{
					using (var project = new ProjectList(ll))
					{
						project.Create(file);
						ReportParameter minimum = project.ReportParameters.AddNew();
						minimum.Identifier = "MinTotal";
						minimum.DefaultValues.Data = "10";
						// The current value 20 overrides the default 10. Of the totals 99.5, 12,
						// 7.25 and 1, only 99.5 reaches 20, which gives order 10.
						minimum.CurrentContents = "20";
						SubItemTable orders = project.Objects.AddNewReportContainer().SubItems.AddNewTable();
						orders.TableId = "orders";
						TableLineData line = orders.Lines.Data.AddNew();
						line.Condition = "orders.total >= MinTotal";
						line.Fields.AddNewText().Contents = "orders.orderid";
						project.Save();
					}
				});
				Assert.Equal("10\n", text);

				// a native aggregate over the child table on the parent's line, from the first parent row on
				text = Export(provider, (ll, file) =>
				{
					ll.Design(LlProject.List, file);
					using (var project = new ProjectList(ll))
					{
						project.Open(file);
						var customers = (SubItemTable)((ObjectReportContainer)project.Objects[0]).SubItems[0];
						// The aggregate goes on the customer line.
						customers.Lines.Data[0].Fields.AddNewText().Contents = "NativeSum(orders.total)";
						// Removing the orders sub-table leaves the customer line as the only line
						// printed.
						customers.SubItems.Remove(customers.SubItems[0]);
						project.Save();
					}
				});
				// Every customer shows 119.75, the total over all orders, not the sum of its own
				// orders.
				Assert.Equal("customerid\tname\tcountry\n1\tAlpha\tDE\t119.75\n2\tBeta\tFR\t119.75\n3\tgamma\tDE\t119.75\n", text);
			}
		}
	}
}
