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
				ll.InfoMeter += (s, e) => seen.Add($"meter {e.Current}/{e.Total}");
				ll.NotifyProgress += (s, e) => { if (e.EventType == NotifyProgressEventType.PrintProgress) seen.Add($"progress {e.Percentage}"); };
				ll.PageExported += (s, e) => seen.Add($"exported {e.Page} {e.FileName}");
				ll.PageExportFinished += (s, e) => seen.Add($"finished {e.Page} {e.FileName}");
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
				ll.PreviewZoom = 150;
				ll.Language = LlLanguage.GERMAN;
				Assert.Equal(LlLanguage.GERMAN, (LlLanguage)ll.Core.Language);
				Assert.Equal(150, ll.PreviewZoom);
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
			using (var ll = new ListLabel(LlLanguage.ENGLISH, logger))
				ll.Debug = LlDebug.Enabled;
			Assert.Contains("> ListLabel()", logger.Lines);
			Assert.Contains(logger.Lines, l => l.StartsWith("LlJobClose(job "));

			// without a logger of the program, the component's lines go to the engine's log file
			using (new ListLabel(LlLanguage.ENGLISH, true, logFile))
			{
			}
			LlCore.LlSetDebug(LlDebug.Disabled);
			Assert.Contains("[Net] Info: < ListLabel() -> Job", File.ReadAllText(logFile));
		}
	}
}
