/*
 * Tests the drawing events raised while a project is printed, along with designer objects drawn
 * into table cells. Each test builds a project with CreateBoxList or CreateTitledList, prints it
 * to export in a fresh folder, and checks the exported text, the events that were recorded, and
 * pixels of out-1.png read through Pixel. Expected rectangles follow the page geometry in the
 * class summary: a 727-pixel-wide area starting at x 50, split into two columns of 363 pixels, the
 * second starting at 413.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using evrilix.ListLabel24.Dom;
using Xunit;

namespace evrilix.ListLabel24.Tests
{
	/// <summary>
	/// Drawing during a print: the engine stand-in draws each page into a bitmap (827 x 1169 pixels, text
	/// rows of 16 pixels from (50, 50)) and saves the pages drawn on as out-&lt;page&gt;.png.
	/// </summary>
	public class DrawingTests
	{
		/// <summary>A designer object that fills its rectangle with the colour in its properties.</summary>
		private static DesignerObject Box(string color, List<bool> designModes = null)
		{
			// The draw handler reads Color from the sender's properties at draw time, not from the
			// color argument, so the colour printed is the one the drawn object carries.
			var box = new DesignerObject { ObjectName = "Box", Description = "A filled box" };
			box.ObjectProperties["Color"] = color;
			box.DrawDesignerObject += (s, e) =>
			{
				// Records IsDesignMode for each draw call when a list is passed, which also counts
				// the calls.
				designModes?.Add(e.IsDesignMode);
				using (var brush = new SolidBrush(Color.FromName((string)((DesignerObject)s).ObjectProperties["Color"])))
					e.Graphics.FillRectangle(brush, e.ClipRectangle);
			};
			return box;
		}

		/// <summary>A list of the customers: each data line shows the name and a "Box" designer object.</summary>
		private static void CreateBoxList(ListLabel ll, string file)
		{
			using (var project = new ProjectList(ll))
			{
				project.Create(file);
				SubItemTable table = project.Objects.AddNewReportContainer().SubItems.AddNewTable();
				table.TableId = "Customers";
				TableLineData data = table.Lines.Data.AddNew();
				data.Fields.AddNewText().Contents = "Customers.Name";
				// Constructing the extension object over the fields places Box as the second cell
				// of the data line; in the text export it shows as an empty column.
				new TableFieldExtensionObject("Box", data.Fields);
				project.Save();
			}
		}

		/// <summary>A list with a title text object and a table of the customers with a header line.</summary>
		private static void CreateTitledList(ListLabel ll, string file)
		{
			using (var project = new ProjectList(ll))
			{
				project.Create(file);
				ObjectText title = project.Objects.AddNewText();
				title.Name = "Title";
				// The contents are an expression, so the title is a quoted string literal.
				new Paragraph(title.Paragraphs).Contents = "'Customers'";
				ObjectReportContainer container = project.Objects.AddNewReportContainer();
				container.Name = "Table";
				SubItemTable table = container.SubItems.AddNewTable();
				table.TableId = "Customers";
				TableLineHeader header = table.Lines.Header.AddNew();
				header.Fields.AddNewText().Contents = "'No.'";
				header.Fields.AddNewText().Contents = "'Customer'";
				TableLineData data = table.Lines.Data.AddNew();
				data.Fields.AddNewText().Contents = "Customers.CustomerID";
				data.Fields.AddNewText().Contents = "Customers.Name";
				project.Save();
			}
		}

		private static Color Pixel(string png, int x, int y)
		{
			// The bitmap is disposed after the read so the png file is not left locked.
			using (var page = new Bitmap(png))
				return page.GetPixel(x, y);
		}

		[Fact]
		public void ADesignerObjectInATableLineDrawsIntoItsCellOfThePage()
		{
			string folder = TestData.NewFolder();
			string file = Path.Combine(folder, "boxes.lst");
			var designModes = new List<bool>();
			using (var ll = TestData.Exporting(TestData.CustomersWithOrders().Tables["Customers"], folder))
			{
				ll.DesignerObjects.Add(Box("Red", designModes));
				CreateBoxList(ll, file);
				ll.Print(LlProject.List, file, false, LlPrintMode.Export);
			}
			Assert.Equal("Alpha\t\nBeta\t\n", File.ReadAllText(Path.Combine(folder, "out.txt")));
			// One draw per customer row, and none of them in design mode.
			Assert.Equal(new[] { false, false }, designModes);
			// the second of two cells (x 413..776) of the rows 50..66 and 66..82 is red, the rest white
			string png = Path.Combine(folder, "out-1.png");
			Assert.Equal(Color.Red.ToArgb(), Pixel(png, 600, 58).ToArgb());
			Assert.Equal(Color.Red.ToArgb(), Pixel(png, 420, 80).ToArgb());
			Assert.Equal(Color.White.ToArgb(), Pixel(png, 200, 58).ToArgb());
			Assert.Equal(Color.White.ToArgb(), Pixel(png, 600, 90).ToArgb());
		}

		[Fact]
		public void DrawEventsComeForThePageItsObjectsTableLinesAndCellsAndDrawIntoThePage()
		{
			string folder = TestData.NewFolder();
			string file = Path.Combine(folder, "titled.lst");
			var events = new List<string>();
			using (var ll = TestData.Exporting(TestData.CustomersWithOrders().Tables["Customers"], folder))
			{
				CreateTitledList(ll, file);
				// Program colouring is needed for the table line and field events; the
				// hidden-object test below runs without it and gets none of them.
				ll.TableColoring = LlTableColoring.Program;
				ll.DrawPage += (s, e) =>
				{
					events.Add("page " + e.Page + " " + e.PageRectangle);
					e.Graphics.FillRectangle(Brushes.Blue, 0, 0, 10, 10);
				};
				ll.DrawObject += (s, e) => events.Add("object " + e.ObjectName + " " + e.ObjectRectangle);
				ll.DrawTableLine += (s, e) =>
				{
					events.Add("line " + e.LineIndex + " " + e.LineRectangle);
					if (e.LineIndex == 1)
						e.Graphics.FillRectangle(Brushes.Yellow, e.LineRectangle);
				};
				ll.DrawTableField += (s, e) => events.Add("field " + e.LineIndex + "," + e.ColumnIndex + " " + e.FieldRectangle);
				ll.Print(LlProject.List, file, false, LlPrintMode.Export);
			}
			// Events arrive as the page, then the objects in order, then each table line followed
			// by its fields; 363 is half of 727 rounded down and 413 is 50 + 363.
			Assert.Equal(new[]
			{
				"page 1 {X=0,Y=0,Width=827,Height=1169}",
				"object Title {X=50,Y=50,Width=727,Height=16}",
				"object Table {X=50,Y=66,Width=727,Height=944}",
				"line 0 {X=50,Y=66,Width=727,Height=16}",
				"field 0,0 {X=50,Y=66,Width=363,Height=16}",
				"field 0,1 {X=413,Y=66,Width=363,Height=16}",
				"line 1 {X=50,Y=82,Width=727,Height=16}",
				"field 1,0 {X=50,Y=82,Width=363,Height=16}",
				"field 1,1 {X=413,Y=82,Width=363,Height=16}",
				"line 2 {X=50,Y=98,Width=727,Height=16}",
				"field 2,0 {X=50,Y=98,Width=363,Height=16}",
				"field 2,1 {X=413,Y=98,Width=363,Height=16}",
			}, events);
			string png = Path.Combine(folder, "out-1.png");
			Assert.Equal(Color.Blue.ToArgb(), Pixel(png, 5, 5).ToArgb());
			Assert.Equal(Color.Yellow.ToArgb(), Pixel(png, 300, 90).ToArgb());
			Assert.Equal(Color.White.ToArgb(), Pixel(png, 300, 74).ToArgb());
		}

		[Fact]
		public void EachLabelComesAsADrawnProject()
		{
			string folder = TestData.NewFolder();
			var labels = new List<Rectangle>();
			using (var ll = TestData.Exporting(TestData.CustomersWithOrders().Tables["Customers"], folder))
			{
				ll.DrawProject += (s, e) =>
				{
					labels.Add(e.ProjectRectangle);
					e.Graphics.DrawRectangle(Pens.Black, e.ProjectRectangle);
				};
				ll.Print(LlProject.Label, Path.Combine(folder, "labels.lbl"), false, LlPrintMode.Export);
			}
			// a label is its lines (number, name) and the empty line after them
			Assert.Equal(new[] { new Rectangle(50, 50, 727, 48), new Rectangle(50, 98, 727, 48) }, labels);
			// (50, 60) lies on the left edge of the first label's rectangle, where the black
			// outline was drawn.
			Assert.Equal(Color.Black.ToArgb(), Pixel(Path.Combine(folder, "out-1.png"), 50, 60).ToArgb());
		}

		// ---- rules ----

		[Fact]
		public void ObjectPropertiesPlacedInTheDesignerAreTheOnesThePrintUses()
		{
			string folder = TestData.NewFolder();
			string file = Path.Combine(folder, "boxes.lst");
			DesignerObject box = Box("Red");
			using (var ll = TestData.Exporting(TestData.CustomersWithOrders().Tables["Customers"], folder))
			{
				ll.DesignerObjects.Add(box);
				CreateBoxList(ll, file);
				ll.Design(LlProject.List, file);
				// Design writes the placed object's properties into the project file under
				// "Parameters=".
				Assert.Contains("Parameters=", File.ReadAllText(file));
				// the registered object changes later: the project keeps the properties it was placed with
				box.ObjectProperties["Color"] = "Blue";
				// The print still draws red, because the sender in the draw handler carries the
				// properties saved in the project rather than those of the registered object.
				ll.Print(LlProject.List, file, false, LlPrintMode.Export);
			}
			Assert.Equal(Color.Red.ToArgb(), Pixel(Path.Combine(folder, "out-1.png"), 600, 58).ToArgb());
			// The print leaves the registered object's properties unchanged.
			Assert.Equal("Blue", box.ObjectProperties["Color"]);
		}

		[Fact]
		public void AHiddenObjectLeavesItsLinesOutAndTheEngineColouredTablesAndUndrawnPagesGiveNoEventsOrPicture()
		{
			string folder = TestData.NewFolder();
			string file = Path.Combine(folder, "titled.lst");
			var lines = 0;
			using (var ll = TestData.Exporting(TestData.CustomersWithOrders().Tables["Customers"], folder))
			{
				CreateTitledList(ll, file);
				// Hides only Title; the table still prints.
				ll.DrawObject += (s, e) => e.HideObject = e.ObjectName == "Title";
				ll.DrawTableLine += (s, e) => lines++;
				ll.DrawTableField += (s, e) => lines++;
				ll.Print(LlProject.List, file, false, LlPrintMode.Export);
			}
			Assert.Equal("No.\tCustomer\n1\tAlpha\n2\tBeta\n", File.ReadAllText(Path.Combine(folder, "out.txt")));
			// Without program table colouring there are no line or field events, and with no
			// drawing handler no page picture is written.
			Assert.Equal(0, lines);
			Assert.False(File.Exists(Path.Combine(folder, "out-1.png")));

			// A fresh folder keeps the second export apart; the project is written again before
			// this print.
			folder = TestData.NewFolder();
			using (var ll = TestData.Exporting(TestData.CustomersWithOrders().Tables["Customers"], folder))
			{
				CreateTitledList(ll, file);
				ll.DrawObject += (s, e) => e.HideObject = e.ObjectName == "Table";
				ll.Print(LlProject.List, file, false, LlPrintMode.Export);
			}
			// With the table hidden, only the title row is exported.
			Assert.Equal("Customers\n", File.ReadAllText(Path.Combine(folder, "out.txt")));
		}
	}
}
