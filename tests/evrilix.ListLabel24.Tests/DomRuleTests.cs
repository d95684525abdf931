/*
 * Tests the rules of the project object model on small projects. It covers copying and clearing
 * collections, casting chart engines, output formatter keys, replaying generated formula code, the
 * types that enumerators return, and report parameters made from datasource parameters. Each test
 * either opens the text project written by ProjectWithRegionAndShapeAxes or creates an empty one
 * in a fresh TestData folder, binding each ProjectList to its own ListLabel inside using blocks.
 * Non-public members are reached by reflection: CallInternal calls instance methods of a DOM
 * object and CallHelper calls static methods of the internal Helper type.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using evrilix.ListLabel24.Dom;
using Xunit;

namespace evrilix.ListLabel24.Tests
{
	/// <summary>The rules of the project object model that the jobs rest on.</summary>
	public class DomRuleTests
	{
		/// <summary>A project as the designer leaves it: one (standard) region and a map chart with two value axes.</summary>
		private static string ProjectWithRegionAndShapeAxes()
		{
			// The two Axis entries under YAxes are what ShapeAxes wraps later, so both projects
			// opened from this file start with two axes and one region named Standard.
			string file = Path.Combine(TestData.NewFolder(), "map.lst");
			File.WriteAllText(file, string.Join("\n", "#evrilixll24 project", "Project", "  .ProjectType=List",
				"  @Regions RegionList", "    - Region", "      .Name=Standard",
				"  @Objects ObjectList", "    - ReportContainer", "      @SubItems SubItemList", "        - Chart",
				"          @Definition Definition", "            @ChartEngine ChartEngine", "              .ChartType=6",
				"              @YAxes YAxes", "                - Axis", "                - Axis") + "\n");
			return file;
		}

		/// <summary>
		/// Returns a ProjectList tied to ll and already opened from an existing file; the caller
		/// owns it and disposes it.
		/// </summary>
		private static ProjectList Open(ListLabel ll, string file)
		{
			var project = new ProjectList(ll);
			project.Open(file);
			return project;
		}

		/// <summary>
		/// Creates a new project file named rules.lst in a fresh folder, so no test sees another
		/// test's file.
		/// </summary>
		private static ProjectList Create(ListLabel ll)
		{
			var project = new ProjectList(ll);
			project.Create(Path.Combine(TestData.NewFolder(), "rules.lst"));
			return project;
		}

		/// <summary>
		/// Follows the layout of ProjectWithRegionAndShapeAxes: first object, then its first
		/// sub-item (the chart), then its engine wrapped as a shape-file engine for the YAxes; a
		/// project of any other shape fails on the casts.
		/// </summary>
		private static CollectionPropertyShapeAxis ShapeAxes(ProjectList project) =>
			new PropertyChartEngineShapeFile(((SubItemChart)((ObjectReportContainer)project.Objects[0]).SubItems[0]).Definition.ChartEngine).YAxes;

		/// <summary>
		/// Reads through the indexer and renders each link as "TypeName:MenuText", for example
		/// "DrillDownLink:Orders", so a comparison checks both the kind and the text.
		/// </summary>
		private static string[] Links(CollectionDrillDownLinks links) =>
			Enumerable.Range(0, links.Count).Select(i => links[i].GetType().Name + ":" + links[i].MenuText).ToArray();

		/// <summary>
		/// Looks up a non-public instance method by name, so a wrong name or a renamed method makes
		/// the lookup yield nothing and the call fails.
		/// </summary>
		private static object CallInternal(object target, string method, params object[] args) =>
			target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);

		/// <summary>
		/// The Helper type is found by its full name in the assembly of DomItem; its methods are
		/// static, so null is passed as the target.
		/// </summary>
		private static object CallHelper(string method, object argument) =>
			typeof(DomItem).Assembly.GetType("evrilix.ListLabel24.Dom.Helper").GetMethod(method).Invoke(null, new[] { argument });

		[Fact]
		public void CollectionsHoldExactlyTheirEntriesAfterCopyFromAndClear()
		{
			// Both projects come from the same file but use separate ListLabel instances, so
			// changes to the source never reach the target except through CopyFrom.
			string file = ProjectWithRegionAndShapeAxes();
			using (var ll1 = new ListLabel())
			using (var ll2 = new ListLabel())
			using (ProjectList source = Open(ll1, file))
			using (ProjectList target = Open(ll2, file))
			{
				// regions are added before the last one, which Clear keeps
				source.Regions.AddNew().Name = "A";
				source.Regions.AddNew().Name = "B";
				target.Regions.AddNew().Name = "Old";
				// CopyFrom replaces what the target held: "Old" is gone and the order of the
				// source (A, B, Standard) is taken over.
				target.Regions.CopyFrom(source.Regions);
				Assert.Equal(new[] { "A", "B", "Standard" }, target.Regions.Cast<Region>().Select(r => r.Name));
				// The count of the underlying Regions object must agree with the wrapper, which
				// shows the copy reached the DOM and not only the collection view.
				Assert.Equal(3, target.GetObject("Regions").ItemCount);
				target.Regions.Clear();
				Assert.Equal(new[] { "Standard" }, target.Regions.Cast<Region>().Select(r => r.Name));
				Assert.Equal(1, target.GetObject("Regions").ItemCount);
				// A freshly created project has no Standard region to insert before, so AddNew
				// gives just the new entry.
				using (var ll3 = new ListLabel())
				using (ProjectList empty = Create(ll3))
				{
					empty.Regions.AddNew().Name = "First";
					Assert.Equal(new[] { "First" }, empty.Regions.Cast<Region>().Select(r => r.Name));
				}

				// layers from a template are not copied
				source.Layers.AddNew().Name = "Front";
				Layer fromTemplate = source.Layers.AddNew();
				fromTemplate.Name = "Template";
				fromTemplate.SetProperty("FromTemplate", "True");
				source.Layers.AddNew().Name = "Back";
				target.Layers.AddNew().Name = "Old";
				// Three source layers, one marked FromTemplate: two are copied and the target's
				// "Old" is dropped.
				target.Layers.CopyFrom(source.Layers);
				Assert.Equal(new[] { "Front", "Back" }, target.Layers.Cast<Layer>().Select(l => l.Name));
				Assert.Equal(2, target.GetObject("Layers").ItemCount);

				// each drill-down link keeps its kind
				source.DrillDownLinks.AddNewDrillDownLink().MenuText = "Orders";
				source.DrillDownLinks.AddNewDrillDownLinkForParameterizedSubreport().MenuText = "Invoice";
				target.DrillDownLinks.AddNewDrillDownLink().MenuText = "Old";
				// The copy must recreate each entry with its source kind; Links compares type
				// names as well as menu texts.
				target.DrillDownLinks.CopyFrom(source.DrillDownLinks);
				Assert.Equal(new[] { "DrillDownLink:Orders", "DrillDownLinkForParameterizedSubreport:Invoice" }, Links(target.DrillDownLinks));
				Assert.Equal(2, target.GetObject("DrillDownLinks").ItemCount);

				// the axes of a map chart: one wrapper per axis
				CollectionPropertyShapeAxis targetAxes = ShapeAxes(target);
				// The target already holds two axes from the file, so a count of 2 after copying
				// two more shows the copy replaced them (appending would give 4).
				targetAxes.CopyFrom(ShapeAxes(source));
				Assert.Equal(2, targetAxes.Count);
			}
		}

		[Fact]
		public void EveryChartTypeReadsBackAsTheTypeItWasWrittenAs()
		{
			using (var ll = new ListLabel())
			using (ProjectList project = Create(ll))
			{
				CollectionTableFieldBases fields = project.Objects.AddNewReportContainer().SubItems.AddNewTable().Lines.Data.AddNew().Fields;
				// Every chart type except Unknown is written, cast back and checked; the chart
				// fields pile up in the same data line across iterations.
				foreach (LlChartType type in Enum.GetValues(typeof(LlChartType)))
				{
					if (type == LlChartType.Unknown)
						continue;
					PropertyChartEngineBase written = fields.AddNewChart(type).Definition.ChartEngine;
					var typed = (PropertyChartEngineBase)CallHelper("SafeChartEngineCast", written);
					// The expected wrapper is "PropertyChartEngine" plus the enum name, for
					// example PropertyChartEngineBar2D; TreeMapSimple is the one exception and
					// maps to TreeMapSingle.
					Assert.Equal("PropertyChartEngine" + (type == LlChartType.TreeMapSimple ? "TreeMapSingle" : type.ToString()), typed.GetType().Name);

					// the type's engine wrapper switches the engine of a donut to the type
					PropertyChartEngineBase switched = fields.AddNewChart(LlChartType.Donut3D).Definition.ChartEngine;
					// The wrapper instance is thrown away; only the side effect of its constructor
					// on the donut's engine is checked.
					Activator.CreateInstance(typed.GetType(), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { switched }, null);
					Assert.Equal(typed.GetType(), CallHelper("SafeChartEngineCast", switched).GetType());

					// The chart type read back must match both the engine written as that type and
					// the engine switched to it.
					Assert.Equal(type, CallHelper("SafeChartTypeCast", written));
					Assert.Equal(type, CallHelper("SafeChartTypeCast", switched));
				}
			}
		}

		[Fact]
		public void OutputFormattersKeepEachSettingUnderTheirTypesKey()
		{
			using (var ll = new ListLabel())
			using (ProjectList project = Create(ll))
			{
				Paragraph paragraph = new Paragraph(project.Objects.AddNewText().Paragraphs);
				PropertyOutputFormatterBase formatter = paragraph.OutputFormatter;
				// Each typed wrapper is built over the same base formatter and writes FormatType
				// under its own key prefix, so the four values must not overwrite one another.
				new PropertyOutputFormatterDate(formatter).FormatType = "1";
				new PropertyOutputFormatterTime(formatter).FormatType = "2";
				new PropertyOutputFormatterDegree(formatter).FormatType = "3";
				new PropertyOutputFormatterDateTimeDiff(formatter).FormatType = "4";
				Assert.Equal(new[] { "1", "2", "3", "4" }, new[] { "DATE", "TIME", "DEGREE", "DATEDIFF" }.Select(type => formatter.GetProperty(type + ".FormatType")));

				// The paragraph's formatter now reads back as the date-difference type and returns
				// the value from its own DATEDIFF key, 4.
				var dateDiff = Assert.IsType<PropertyOutputFormatterDateTimeDiff>(paragraph.OutputFormatter);
				Assert.Equal("4", dateDiff.FormatType);

				// generated code sets what the key holds
				var method = new CodeMemberMethod();
				// GenerateCode fills the given method with statements for the variable named
				// "formatter"; the empty Hashtable is passed as its last argument.
				CallInternal(dateDiff, "GenerateCode", method, "formatter", new Hashtable());
				Assert.Contains(method.Statements.OfType<CodeAssignStatement>(), assign =>
					((CodePropertyReferenceExpression)assign.Left).PropertyName == "FormatType" && (string)((CodePrimitiveExpression)assign.Right).Value == "4");
			}
		}

		[Fact]
		public void GeneratedFormulaCodeAddsTheFormulasBackInTheirOrder()
		{
			using (var ll = new ListLabel())
			using (ProjectList project = Create(ll))
			{
				// CollectionFormulas has only a non-public constructor over a DomItem, so
				// reflection is used to build it.
				ConstructorInfo create = typeof(CollectionFormulas).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(DomItem) }, null);
				// Each collection wraps the Formulas object of its own new layer, so the replayed
				// one starts empty and independent.
				var formulas = (CollectionFormulas)create.Invoke(new object[] { project.Layers.AddNew().GetObject("Formulas") });
				var replayed = (CollectionFormulas)create.Invoke(new object[] { project.Layers.AddNew().GetObject("Formulas") });
				// The formulas are added as C, B, A and are expected to enumerate as A, B, C.
				formulas.Add("C");
				formulas.Add("B");
				formulas.Add("A");

				var method = new CodeMemberMethod();
				CallInternal(formulas, "GenerateCode", method, "formulas", new Hashtable());
				// Every generated statement is taken to be a call whose first argument is the
				// formula text, and replaying the calls must rebuild the same sequence.
				foreach (CodeExpressionStatement call in method.Statements)
					replayed.Add((string)((CodePrimitiveExpression)((CodeMethodInvokeExpression)call.Expression).Parameters[0]).Value);
				Assert.Equal(new[] { "A", "B", "C" }, formulas.Cast<string>());
				Assert.Equal(new[] { "A", "B", "C" }, replayed.Cast<string>());
			}
		}

		[Fact]
		public void EnumeratorsAndIndexersGiveEveryEntryAsItsOwnType()
		{
			string file = Path.Combine(TestData.NewFolder(), "links.lst");
			// Two links of different kinds and the three field kinds, in the order they are added
			// below.
			string[] expected = { "DrillDownLink:Orders", "DrillDownLinkForParameterizedSubreport:Invoice", "TableFieldText", "TableFieldDataGraphic", "TableFieldChart" };
			using (var ll = new ListLabel())
			{
				using (var project = new ProjectList(ll))
				{
					project.Create(file);
					project.DrillDownLinks.AddNewDrillDownLink().MenuText = "Orders";
					project.DrillDownLinks.AddNewDrillDownLinkForParameterizedSubreport().MenuText = "Invoice";
					CollectionTableFieldBases fields = project.Objects.AddNewReportContainer().SubItems.AddNewTable().Lines.Data.AddNew().Fields;
					fields.AddNewText();
					fields.AddNewDataGraphic();
					fields.AddNewChart(LlChartType.Bar2D);
					// The check runs once before the save and again after reopening, so the entry
					// types must survive the file round trip.
					Assert.Equal(expected, Entries(project));
					project.Save();
				}

				using (ProjectList project = Open(ll, file))
					Assert.Equal(expected, Entries(project));
			}
		}

		/// <summary>The drill-down links and the fields of the first table line, as the enumerators give them.</summary>
		private static string[] Entries(ProjectList project)
		{
			// The generic List is fully qualified because this file imports System.Collections but
			// not System.Collections.Generic.
			var entries = new System.Collections.Generic.List<string>();
			foreach (var link in project.DrillDownLinks)
				entries.Add(link.GetType().Name + ":" + link.MenuText);
			// At this point entries holds only the links, so the enumerator must give the same
			// types and texts as the indexer.
			Assert.Equal(entries, Links(project.DrillDownLinks));
			var table = (SubItemTable)((ObjectReportContainer)project.Objects[0]).SubItems[0];
			foreach (var field in table.Lines.Data[0].Fields)
				entries.Add(field.GetType().Name);
			return entries.ToArray();
		}

		[Fact]
		public void ANumberParameterWithoutDefaultBecomesAReportParameter()
		{
			using (var ll = new ListLabel())
			using (ProjectList project = Create(ll))
			{
				// One Number parameter named Limit is given without a default value.
				new DataProviders.DatasourceParameterDomBuilder().CreateReportParametersForDatasourceParameters(new[] {
					new DataProviders.DatasourceParameter { Name = "Limit", Format = DataProviders.DatasourceParameterType.Number } }, project, false);
				// The report parameter created from it has an empty default rather than a number.
				Assert.Equal("", project.ReportParameters[0].DefaultValues.Data);
			}
		}
	}
}
