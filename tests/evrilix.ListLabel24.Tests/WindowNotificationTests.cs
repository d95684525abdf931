/*
 * Designer and preview sessions are tested by scripting each session through LL24_STANDIN_ACTIONS,
 * attaching handlers to a ListLabel, and then checking what the handlers recorded and what the
 * engine wrote to its debug log. Run sets the steps before the session starts and clears them
 * afterwards. The handlers callback runs before Design or Print, so every subscription exists when
 * the session begins. Some tests also pass a folder so they can read the .ll files written there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using evrilix.ListLabel24.Dom;
using Xunit;

namespace evrilix.ListLabel24.Tests
{
	/// <summary>Designer and preview sessions: what a person does comes from LL24_STANDIN_ACTIONS.</summary>
	public class WindowNotificationTests
	{
		/// <summary>Runs a design (or a preview) of report.lst in folder with the session's steps and returns the engine's debug log.</summary>
		private static string Run(string steps, Action<ListLabel> handlers, bool preview = false, object data = null, string folder = null)
		{
			// Each run gets a new folder unless the caller passes one so it can read output files
			// afterwards.
			folder = folder ?? TestData.NewFolder();
			string project = Path.Combine(folder, "report.lst"), log = Path.Combine(folder, "engine.log");
			// Steps are semicolon-separated entries such as "menu:99", and they are set before the
			// component is created and the session runs.
			Environment.SetEnvironmentVariable("LL24_STANDIN_ACTIONS", steps);
			try
			{
				using (var ll = TestData.Exporting(data ?? TestData.CustomersWithOrders().Tables["Customers"], folder))
				{
					ll.DebugLogFilePath = log;
					// Logging to file produces the text that Run returns and the tests search.
					ll.Debug = LlDebug.Enabled | LlDebug.LogToFile;
					handlers(ll);
					if (preview)
						ll.Print(LlProject.List, project, false, LlPrintMode.Preview);
					else
						ll.Design(LlProject.List, project);
					ll.Debug = LlDebug.Disabled;   // the engine's debug setting is global
				}
			}
			finally
			{
				// This is cleared in finally so that a failed session cannot leave its steps for
				// the next test.
				Environment.SetEnvironmentVariable("LL24_STANDIN_ACTIONS", null);
			}
			// The log is read only after the component has been disposed.
			return File.ReadAllText(log);
		}

		[Fact]
		public void TheDesignerHandsMenuAndHelpNotificationsWithAWindowAndTakesTheAnswers()
		{
			var seen = new List<string>();
			string log = Run("help:5; menu:1234;menu:99", ll =>
			{
				// The expected list shows that ModifyMenu and EnableMenu each arrive once, before
				// the scripted help and menu steps.
				ll.ModifyMenu += (s, e) => seen.Add("modify " + (e.MenuHandle != IntPtr.Zero) + " " + (e.DesignerWindow.Handle != IntPtr.Zero));
				ll.EnableMenu += (s, e) => seen.Add("enable " + (e.MenuHandle != IntPtr.Zero) + " " + (e.DesignerWindow.Handle != IntPtr.Zero));
				ll.ShowHelp += (s, e) =>
				{
					seen.Add("help " + e.HelpType + " " + e.Value + " " + (e.DesignerWindow.Handle != IntPtr.Zero));
					e.IsProcessed = true;
				};
				ll.SelectMenu += (s, e) =>
				{
					seen.Add("menu " + e.MenuId + " " + (e.DesignerWindow.Handle != IntPtr.Zero));
					// Only 1234 is marked processed, so the log reports 99 as not handled by the
					// host.
					e.IsProcessed = e.MenuId == 1234;
				};
			});
			Assert.Equal(new[] { "modify True True", "enable True True", "help Context 5 True", "menu 1234 True", "menu 99 True" }, seen);
			Assert.Contains("designer: help 5 shown by the host", log);
			Assert.Contains("designer: menu 1234 done by the host", log);
			Assert.Contains("designer: menu 99 not handled by the host", log);
		}

		[Fact]
		public void ThePreviewAsksForItsButtonStatesAndPressesOnlyTheButtonsLeftEnabled()
		{
			var states = new List<string>();
			var clicked = new List<int>();
			string log = Run("viewerbutton:7;viewerbutton:5;viewerbutton:3", ll =>
			{
				ll.ViewerButtonState += (s, e) =>
				{
					// The state is recorded before button 5 is disabled, so its entry still reads
					// Enabled.
					states.Add(e.ButtonId + " " + e.State + " " + (e.ViewerWindow.Handle != IntPtr.Zero));
					if (e.ButtonId == 5)
						e.State = LlViewerButtonState.Disabled;
				};
				ll.ViewerButtonClicked += (s, e) =>
				{
					clicked.Add(e.ButtonId);
					e.IsProcessed = e.ButtonId == 7 && e.ViewerWindow.Handle != IntPtr.Zero;
				};
			}, preview: true);
			// Eight queries are expected for the three steps, and the fifth is button 5.
			Assert.Equal(8, states.Count);
			Assert.Equal("5 Enabled True", states[4]);
			// Button 5 was disabled, so its step never raises a click; button 3 is clicked but
			// left unprocessed.
			Assert.Equal(new[] { 7, 3 }, clicked);
			Assert.Contains("viewer: button 7 (send) done by the host", log);
			Assert.Contains("viewer: button 5 cannot be pressed", log);
			Assert.Contains("viewer: button 3 (next page) not handled by the host", log);
		}

		[Fact]
		public void ADesignerActionIsAddedToTheMenuAndRunsWhenPickedUnlessItIsDisabled()
		{
			int hello = 0, disabled = 0;
			var selected = new List<int>();
			string log = Run("menu:501;menu:502;menu:503", ll =>
			{
				var action = new DesignerAction { MenuId = 501, MenuText = "Hello", MenuHierarchy = "Extras" };
				action.ExecuteAction += (s, e) => hello++;
				var off = new DesignerAction { MenuId = 502, MenuText = "Off" };
				off.ExecuteAction += (s, e) => disabled++;
				// Reporting Disabled stops menu 502 from reaching either ExecuteAction or
				// SelectMenu.
				off.GetActionState += (s, e) => e.ActionState = LlActionState.Disabled;
				ll.DesignerActions.Add(action);
				ll.DesignerActions.Add(off);
				ll.SelectMenu += (s, e) => selected.Add(e.MenuId);
			});
			Assert.Equal(1, hello);
			Assert.Equal(0, disabled);
			// Ids 501 and 502 belong to designer actions and are kept from SelectMenu, so only 503
			// arrives there.
			Assert.Equal(new[] { 503 }, selected);
			Assert.Contains("designer: action 501 'Hello' in 'Extras' enabled", log);
			Assert.Contains("designer: action 502 'Off' in '' disabled", log);
			Assert.Contains("designer: menu 501 done by the host", log);
			Assert.Contains("designer: menu 502 disabled", log);
		}

		[Fact]
		public void TheDesignersPreviewIsPrintedByTheComponentOverTheDataSource()
		{
			string folder = TestData.NewFolder();
			// The whole DataSet is passed instead of the Customers table, so the preview can print
			// each customer's Orders rows.
			string log = Run("preview", ll => { }, data: TestData.CustomersWithOrders(), folder: folder);
			Assert.Contains("designer: preview of '" + Path.Combine(folder, "report-preview.lst") + "' printed by the host", log);
			// Each customer row is followed by its orders, indented two spaces under their own
			// header line.
			Assert.Equal("CustomerID\tName\n1\tAlpha\n  OrderID\tCustomerID\tTotal\n  10\t1\t99.5\n  11\t1\t12\n2\tBeta\n  OrderID\tCustomerID\tTotal\n  20\t2\t7.25\n",
				File.ReadAllText(Path.Combine(folder, "report-preview.ll")));
		}

		[Fact]
		public void ADrilldownLinkFollowedInThePreviewPrintsTheLinkedReportWithTheChildRowsOfTheClickedKey()
		{
			string folder = TestData.NewFolder();
			string log = Run("drilldown:Customers2Orders=2", ll =>
			{
				// The linked project must exist as a saved file because the link names it by file
				// name; it is disposed at once since only the file is needed.
				CreateList(ll, Path.Combine(folder, "orders.lst"), "Orders", "Orders.OrderID", "Orders.Total").Dispose();
				using (ProjectList customers = CreateList(ll, Path.Combine(folder, "report.lst"), "Customers", "Customers.Name"))
				{
					// The constructor takes the parent's DrillDownLinks collection, and the
					// following Save stores the link in report.lst.
					new DrillDownLink(customers.DrillDownLinks) { RelationId = "Customers2Orders", ParentTableId = "Customers", ChildTableId = "Orders",
						ParentKeyField = "Customers.CustomerID", ChildKeyField = "Orders.CustomerID", ProjectFileName = "orders.lst" };
					customers.Save();
				}
			}, preview: true, data: TestData.CustomersWithOrders(), folder: folder);
			Assert.Contains("viewer: drilldown Customers2Orders=2 printed by the host", log);
			// Following key 2 keeps only order 20, printed with the OrderID and Total fields of
			// orders.lst.
			Assert.Equal("20\t7.25\n", File.ReadAllText(Path.Combine(folder, "report-Customers2Orders.ll")));
		}

		/// <summary>A saved list over one table whose data line shows the fields.</summary>
		private static ProjectList CreateList(ListLabel ll, string file, string table, params string[] fields)
		{
			var project = new ProjectList(ll);
			project.Create(file);
			// The table sits in a new report container and prints rows from the table named by
			// TableId.
			SubItemTable list = project.Objects.AddNewReportContainer().SubItems.AddNewTable();
			list.TableId = table;
			TableLineData data = list.Lines.Data.AddNew();
			foreach (string field in fields)
				data.Fields.AddNewText().Contents = field;
			// The project is saved before it is returned, so callers can dispose it or add to it
			// and save again.
			project.Save();
			return project;
		}
	}
}
