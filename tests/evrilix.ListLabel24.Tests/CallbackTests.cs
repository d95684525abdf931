/*
 * Tests the ListLabel component's events, options, conversions and logging. Most tests print into
 * a new folder and compare out.txt with tab-separated text. Export prints the list project
 * report.lst of that folder in export mode and returns the file's text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using evrilix.ListLabel24.DataProviders;
using Xunit;

namespace evrilix.ListLabel24.Tests
{
	public class CallbackTests
	{
		/// <summary>
		/// Formats and keeps every line at every level; WantOutput answers true, so nothing is
		/// filtered before it reaches the list.
		/// </summary>
		private sealed class ListLogger : ILlLogger
		{
			public readonly List<string> Lines = new List<string>();
			public void Debug(LogCategory category, string format, params object[] args) => Lines.Add(string.Format(format, args));
			public void Info(LogCategory category, string format, params object[] args) => Lines.Add(string.Format(format, args));
			public void Warn(LogCategory category, string format, params object[] args) => Lines.Add(string.Format(format, args));
			public void Error(LogCategory category, string format, params object[] args) => Lines.Add(string.Format(format, args));
			public bool WantOutput(LogLevels level, LogCategory category) => true;
		}

		private static string Export(ListLabel ll, string folder)
		{
			ll.Print(LlProject.List, Path.Combine(folder, "report.lst"), false, LlPrintMode.Export);
			return File.ReadAllText(Path.Combine(folder, "out.txt"));
		}

		[Fact]
		public void AnExportReportsMeterProgressAndEachExportedPage()
		{
			string folder = TestData.NewFolder(), file = Path.Combine(folder, "out.txt");
			var seen = new List<string>();
			using (var ll = TestData.Exporting(TestData.CustomersWithOrders(), folder))
			{
				// InfoMeter and the PrintProgress notifications report progress through the
				// records, while PageExported and PageExportFinished report each page written with
				// its output file.
				ll.InfoMeter += (s, e) => seen.Add($"meter {e.Current}/{e.Total}");
				ll.NotifyProgress += (s, e) => { if (e.EventType == NotifyProgressEventType.PrintProgress) seen.Add($"progress {e.Percentage}"); };
				ll.PageExported += (s, e) => seen.Add($"exported {e.Page} {e.FileName}");
				ll.PageExportFinished += (s, e) => seen.Add($"finished {e.Page} {e.FileName}");
				// SkipWhile drops every entry before the first meter line, so only the order from
				// there on is compared: meter, 100 percent, then page 1 exported and finished,
				// both naming out.txt.
				Export(ll, folder);
			}
			// the component reports the records' progress, the engine then the pages it writes
			Assert.Equal(new[] { "meter 1/1", "progress 100", $"exported 1 {file}", $"finished 1 {file}" }, seen.SkipWhile(l => !l.StartsWith("meter")));
		}

		[Fact]
		public void ExternalFunctionsAreComputedByTheEvaluateEvent()
		{
			using (var ll = new ListLabel())
			{
				// The handler computes External$: setting IsError makes the expression yield an
				// empty string, otherwise NewValue is the result. The argument is evaluated before
				// it arrives, so 'a' + 'bc' comes in as "abc" and yields "ABC!".
				ll.Evaluate += (s, e) =>
				{
					if (e.Contents == "bad")
						e.IsError = true;
					else
						e.NewValue = e.Contents.ToUpperInvariant() + "!";
				};
				Assert.Equal("ABC!", ll.EvaluateExpression("External$('a' + 'bc')", false));
				Assert.Equal("", ll.EvaluateExpression("External$('bad')", false));
			}
		}

		[Fact]
		public void SwitchingTheLanguageKeepsTheOptionsAndTheCallbacks()
		{
			string folder = TestData.NewFolder();
			int pages = 0;
			using (var ll = TestData.Exporting(TestData.CustomersWithOrders().Tables["Customers"], folder))
			{
				// The zoom is set before the language switch so the asserts can show that the
				// switch keeps it, while the core's language follows the new value.
				ll.PreviewZoom = 150;
				ll.Language = LlLanguage.GERMAN;
				Assert.Equal(LlLanguage.GERMAN, (LlLanguage)ll.Core.Language);
				Assert.Equal(150, ll.PreviewZoom);
				// The handler is attached after the switch; one counted page shows that callbacks
				// still fire on the switched component.
				ll.PageExported += (s, e) => pages++;
				Assert.Equal("CustomerID\tName\n1\tAlpha\n2\tBeta\n", Export(ll, folder));
			}
			Assert.Equal(1, pages);
		}

		[Fact]
		public void DictionaryTranslationsOfIdentifiersHeadTheColumns()
		{
			string folder = TestData.NewFolder();
			using (var ll = TestData.Exporting(TestData.CustomersWithOrders().Tables["Customers"], folder))
			{
				// Translating the table and the Name identifier changes only that header: Name
				// prints as Kundenname, while the untranslated CustomerID keeps its name.
				ll.Dictionary.Tables.Add("Customers", "Kunden");
				ll.Dictionary.Identifiers.Add("Customers.Name", "Kundenname");
				Assert.Equal("CustomerID\tKundenname\n1\tAlpha\n2\tBeta\n", Export(ll, folder));
			}
		}

		[Fact]
		public void LogLinesOfTheComponentAndTheEngineReachTheLogger()
		{
			var logger = new ListLogger();
			string folder = TestData.NewFolder(), logFile = Path.Combine(folder, "debug.log");
			// The using block disposes the component before the asserts, so the lines checked
			// include the engine's LlJobClose line for its job.
			using (var ll = new ListLabel(LlLanguage.ENGLISH, logger))
				ll.Debug = LlDebug.Enabled;
			Assert.Contains("> ListLabel()", logger.Lines);
			Assert.Contains(logger.Lines, l => l.StartsWith("LlJobClose(job "));

			// without a logger of the program, the component's lines go to the engine's log file
			using (new ListLabel(LlLanguage.ENGLISH, true, logFile))
			{
			}
			// The component is already disposed here; the assert shows that its info line reached
			// the engine's log file with the "[Net] Info:" prefix.
			LlCore.LlSetDebug(LlDebug.Disabled);
			Assert.Contains("[Net] Info: < ListLabel() -> Job", File.ReadAllText(logFile));
		}

		/// <summary>
		/// Derives from ListLabel only to reach DateToJulian and JulianToDate through inheritance.
		/// </summary>
		private sealed class Dates : ListLabel
		{
			public static DateTime RoundTrip(DateTime date) => JulianToDate(DateToJulian(date));
		}

		/// <summary>A provider whose tables offer the sort orders given, else the ADO.NET provider's tables.</summary>
		private sealed class SortedProvider : IDataProvider
		{
			/// <summary>
			/// Wraps an AdoDataProvider and rewraps its tables on every access, so each table
			/// reports sorting support and the sort descriptions given, while rows, counts, schema
			/// and filters come from the inner table.
			/// </summary>
			private readonly IDataProvider _inner;
			private readonly ReadOnlyCollection<string> _sorts;
			public SortedProvider(DataTable table, params string[] sorts) { _inner = new AdoDataProvider(table); _sorts = sorts.ToList().AsReadOnly(); }
			public ReadOnlyCollection<ITable> Tables => _inner.Tables.Select(t => (ITable)new Table(t, _sorts)).ToList().AsReadOnly();
			public ReadOnlyCollection<ITableRelation> Relations => _inner.Relations;
			public ITable GetTable(string name) => new Table(_inner.GetTable(name), _sorts);
			public ITableRelation GetRelation(string name) => _inner.GetRelation(name);
			public bool SupportsAnyBaseTable => true;

			private sealed class Table : ITable
			{
				private readonly ITable _t;
				public Table(ITable t, ReadOnlyCollection<string> sorts) { _t = t; SortDescriptions = sorts; }
				public bool SupportsCount => _t.SupportsCount;
				public bool SupportsSorting => true;
				/// <summary>
				/// Plain sorting only: the data definition has to offer the given descriptions as
				/// they are.
				/// </summary>
				public bool SupportsAdvancedSorting => false;
				public bool SupportsFiltering => _t.SupportsFiltering;
				public int Count => _t.Count;
				public string TableName => _t.TableName;
				public IEnumerable<ITableRow> Rows => _t.Rows;
				public ReadOnlyCollection<string> SortDescriptions { get; }
				public ITableRow SchemaRow => _t.SchemaRow;
				public void ApplySort(string sortDescription) => _t.ApplySort(sortDescription);
				public void ApplyFilter(string filter) => _t.ApplyFilter(filter);
			}
		}

		[Fact]
		public void DataDefinitionTakesTwoPartSortOrdersAndCountsEveryTableInItsProgress()
		{
			string folder = TestData.NewFolder();
			// "Name|Name DESC" is one sort description made of two parts; the label export writes
			// each record's ID and Name, then a blank line.
			using (var ll = TestData.Exporting(new SortedProvider(TestData.CustomersWithOrders().Tables["Customers"], "Name|Name DESC"), folder))
			{
				ll.Print(LlProject.Label, Path.Combine(folder, "labels.lbl"), false, LlPrintMode.Export);
				Assert.Equal("1\nAlpha\n\n2\nBeta\n\n", File.ReadAllText(Path.Combine(folder, "out.txt")));
			}

			// a project of the customers and orders printed from data with suppliers first: the suppliers are
			// left out of the data, but counted
			var progress = new List<int>();
			// This first export leaves report.lst in the folder as a project over Customers and
			// Orders only.
			using (var ll = TestData.Exporting(TestData.CustomersWithOrders(), folder))
				Export(ll, folder);
			var data = new DataSet();
			data.Tables.Add("Suppliers").Columns.Add("SupplierID", typeof(int));
			// Merge adds Customers and Orders after Suppliers, so the data now holds three tables
			// and Suppliers comes first.
			data.Merge(TestData.CustomersWithOrders());
			using (var ll = TestData.Exporting(data, folder))
			{
				ll.NotifyProgress += (s, e) => { if (e.EventType == NotifyProgressEventType.DataInitialization) progress.Add(e.Percentage); };
				Export(ll, folder);
			}
			// Each of the three tables adds a third in whole percent, giving 33, 66 and 100, and a
			// final 100 follows.
			Assert.Equal(new[] { 33, 66, 100, 100 }, progress);
		}

		[Fact]
		public void SettingsAndConversionsOfTheComponentHoldWhatWasGiven()
		{
			string folder = TestData.NewFolder();
			int pages = 0;
			// The false argument turns callbacks off, as EnableCallbacks shows, so PageExported
			// never fires and pages stays 0 even though the export runs.
			using (var ll = new ListLabel(LlLanguage.ENGLISH, false))
			{
				Assert.False(ll.EnableCallbacks);
				ll.Language = LlLanguage.GERMAN;
				ll.PageExported += (s, e) => pages++;
				ll.DataSource = TestData.CustomersWithOrders().Tables["Customers"];
				ll.AutoShowPrintOptions = false;
				// The export target, folder and file are given straight as options, so Export
				// finds out.txt in the folder.
				ll.ExportOptions.Add(LlExportOption.ExportTarget, "TXT");
				ll.ExportOptions.Add(LlExportOption.ExportPath, folder);
				ll.ExportOptions.Add(LlExportOption.ExportFile, "out.txt");
				Export(ll, folder);

				// Setting true and then false checks that the option reaches the engine as 0, not
				// just the property.
				ll.ForceSingleThread = true;
				ll.ForceSingleThread = false;
				Assert.Equal(0, (int)ll.Core.LlGetOption((int)LlOption.DesignerPrintSingleThreaded));
			}
			Assert.Equal(0, pages);

			// A round trip through the Julian number must give back the exact value, including its
			// time of day.
			var date = new DateTime(2024, 2, 29, 18, 30, 0);
			Assert.Equal(date, Dates.RoundTrip(date));
		}

		[Fact]
		public void APrintOfAProjectWithoutExtensionTakesTheProjectsType()
		{
			// The first print writes labels.lbl, and its copy has no extension, so the second
			// print, with LlProject.Unknown, has to take the label type from the file itself.
			// out.txt is deleted in between, so the assert sees only the second print's output.
			string folder = TestData.NewFolder(), labels = Path.Combine(folder, "labels");
			using (var ll = new ListLabel())
			{
				ll.ExportOptions.Add(LlExportOption.ExportPath, folder);
				ll.ExportOptions.Add(LlExportOption.ExportFile, "out.txt");
				ll.DefineVariables += (s, e) =>
				{
					// Supplies one record and marks it last, so each print gives exactly one label
					// with Name Alpha.
					ll.Variables.Add("Name", "Alpha");
					e.IsLastRecord = true;
				};
				ll.Print(LlProject.Label, labels + ".lbl", false, LlPrintMode.Export);
				File.Copy(labels + ".lbl", labels);
				File.Delete(Path.Combine(folder, "out.txt"));
				ll.Print(LlProject.Unknown, labels, false, LlPrintMode.Export);
			}
			Assert.Equal("Alpha\n\n", File.ReadAllText(Path.Combine(folder, "out.txt")));
		}
	}
}
