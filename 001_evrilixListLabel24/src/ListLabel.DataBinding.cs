using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using evrilix.ListLabel24.DataProviders;
using evrilix.ListLabel24.DesignerExtensions;

namespace evrilix.ListLabel24
{
	public partial class ListLabel : Component, IDesignerFunctionEnumeration, IDesignerObjectEnumeration, IDisposable
	{
		#region data binding
		/// <summary>
		/// The data to print or design: an IDataProvider, a DataSet, DataTable or DataView, an IDataReader or
		/// an IEnumerable of objects.
		/// </summary>
		[LlCategory(CategoryData), Description("The data source to print or design with."), DefaultValue(null)]
		public object DataSource
		{
			get { return m_DataSource; }
			set
			{
				m_DataSource = value;
				_dataProvider = null;
			}
		}

		/// <summary>The table of the data source to print; empty for all root tables.</summary>
		[LlCategory(CategoryData), Description("The table of the data source to print."), DefaultValue("")]
		public string DataMember
		{
			get { return m_DataMember; }
			set { m_DataMember = value ?? string.Empty; }
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public DataBindingMode DataBindingMode
		{
			get { return _databindingMode; }
			set { _databindingMode = value; }
		}

		/// <summary>The table adapters of a typed DataSet, filled before the data structure is passed.</summary>
		[Browsable(false)]
		public List<Component> TableAdapters
		{
			get { return _tableAdapters; }
			set { _tableAdapters = value; }
		}

		/// <summary>
		/// The data provider for <see cref="DataSource"/>, created once per data source; null when the data
		/// source is of no supported kind.
		/// </summary>
		internal IDataProvider GetDataProvider()
		{
			if (_dataProvider == null)
			{
				switch (m_DataSource)
				{
					case IDataProvider provider:
						_dataProvider = provider;
						break;
					case DataSet dataSet:
						_dataProvider = new AdoDataProvider(dataSet);
						break;
					case DataTable dataTable:
						_dataProvider = new AdoDataProvider(dataTable);
						break;
					case DataView dataView:
						_dataProvider = new AdoDataProvider(dataView);
						break;
					case IDataReader reader:
						_dataProvider = new DataReaderDataProvider(reader);
						break;
					case IEnumerable enumerable when !(m_DataSource is string):
						_dataProvider = new ObjectDataProvider(enumerable);
						break;
				}
			}
			return _dataProvider;
		}
		#endregion

		#region auto properties
		[LlCategory(CategoryPrintDesign), Description("The project file used by Print() and Design()."), DefaultValue("")]
		public string AutoProjectFile
		{
			get { return m_AutoProjectFile; }
			set { m_AutoProjectFile = value ?? string.Empty; }
		}

		[LlCategory(CategoryPrintDesign), Description("The output destination used by Print()."), DefaultValue(LlPrintMode.Export)]
		public LlPrintMode AutoDestination
		{
			get { return m_AutoDestination; }
			set { m_AutoDestination = value; }
		}

		[LlCategory(CategoryPrintDesign), Description("The title of the dialogs shown by Print() and Design()."), DefaultValue("")]
		public string AutoDialogTitle
		{
			get { return m_AutoDialogTitle; }
			set { m_AutoDialogTitle = value ?? string.Empty; }
		}

		[LlCategory(CategoryPrintDesign), Description("The progress box shown by Print()."), DefaultValue(LlBoxType.StandardAbort)]
		public LlBoxType AutoBoxType
		{
			get { return m_AutoBoxType; }
			set { m_AutoBoxType = value; }
		}

		[LlCategory(CategoryPrintDesign), Description("Whether the DataMember rows are passed as fields or as variables."), DefaultValue(LlAutoMasterMode.AsFields)]
		public LlAutoMasterMode AutoMasterMode
		{
			get { return m_AutoMasterMode; }
			set { m_AutoMasterMode = value; }
		}

		[LlCategory(CategoryPrintDesign), Description("The project type used by Print() and Design()."), DefaultValue(LlProject.List)]
		public LlProject AutoProjectType
		{
			get { return m_AutoProjectType; }
			set { m_AutoProjectType = value; }
		}

		[LlCategory(CategoryPrintDesign), Description("Whether the file dialog of Design() may create a new file."), DefaultValue(true)]
		public bool AutoFileAlsoNew
		{
			get { return m_AutoFileAlsoNew; }
			set { m_AutoFileAlsoNew = value; }
		}

		[LlCategory(CategoryPrintDesign), Description("Whether Print() shows the print options dialog."), DefaultValue(true)]
		public bool AutoShowPrintOptions
		{
			get { return m_AutoShowPrintOptions; }
			set { m_AutoShowPrintOptions = value; }
		}

		[LlCategory(CategoryPrintDesign), Description("Whether Print() and Design() show the file dialog."), DefaultValue(true)]
		public bool AutoShowSelectFile
		{
			get { return m_AutoShowSelectFile; }
			set { m_AutoShowSelectFile = value; }
		}

		/// <summary>A project held in a stream; when set, Print() and Design() use it instead of AutoProjectFile.</summary>
		[Browsable(false)]
		public Stream AutoProjectStream { get; set; }

		[Browsable(false)]
		public Stream AutoPrinterSettingsStream { get; set; }
		#endregion

		#region other properties
		[Browsable(false)]
		public ListLabelExportOptions ExportOptions
		{
			get { return _exportOptions; }
		}

		[Browsable(false)]
		public IQueryableLocalizationDictionary Dictionary { get; private set; }

		[Browsable(false)]
		public FileExtensions FileExtensions
		{
			get { return _fileExtensions; }
		}

		[LlCategory(CategoryPreview), Description("Whether the preview shows pages while they are printed."), DefaultValue(true)]
		public bool IncrementalPreview
		{
			get { return (int)Core.LlGetOption((int)LlOption.IncrementalPreview) == 1; }
			set { Core.LlSetOption((int)LlOption.IncrementalPreview, Convert.ToInt32(value)); }
		}

		[LlCategory(CategoryConfigurations), Description("Whether variable names are case sensitive."), DefaultValue(false)]
		public bool VarsCaseSensitive
		{
			get { return (int)Core.LlGetOption((int)LlOption.VarsCaseSensitive) == 1; }
			set { Core.LlSetOption((int)LlOption.VarsCaseSensitive, Convert.ToInt32(value)); }
		}

		[LlCategory(CategoryConfigurations), Description("Whether invalid characters in variable names are replaced."), DefaultValue(true)]
		public bool XlatVarNames
		{
			get { return (int)Core.LlGetOption((int)LlOption.XlatVarNames) == 1; }
			set { Core.LlSetOption((int)LlOption.XlatVarNames, Convert.ToInt32(value)); }
		}

		[LlCategory(CategoryPrint), Description("Whether the print job is supervised by the spooler."), DefaultValue(false)]
		public bool NoPrintJobSupervision
		{
			get { return (int)Core.LlGetOption((int)LlOption.NoPrintJobSupervision) == 1; }
			set { Core.LlSetOption((int)LlOption.NoPrintJobSupervision, Convert.ToInt32(value)); }
		}

		[LlCategory(CategoryPrint), Description("Whether the host printer is used."), DefaultValue(false)]
		public bool UseHostprinter
		{
			get { return (int)Core.LlGetOption((int)LlOption.UseHostprinter) == 1; }
			set { Core.LlSetOption((int)LlOption.UseHostprinter, Convert.ToInt32(value)); }
		}

		[LlCategory(CategoryData), Description("Whether chart fields are used."), DefaultValue(false)]
		public bool UseChartFields
		{
			get { return (int)Core.LlGetOption((int)LlOption.UseChartFields) == 1; }
			set { Core.LlSetOption((int)LlOption.UseChartFields, Convert.ToInt32(value)); }
		}

		[LlCategory(CategoryPrint), Description("Whether label copies are printed by the printer."), DefaultValue(false)]
		public bool UseHardwareCopiesForLabels { get; set; }

		[LlCategory(CategoryDesigner), Description("Whether drilldown reports are available."), DefaultValue(true)]
		public bool DrilldownAvailable { get; set; }

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public IntPtr InplaceDesignerHandle { get; set; }

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public string LastInplaceDesignerProjectFile { get; private set; }

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public string LastInplaceDesignerPrinterSettingsFile { get; private set; }

		/// <summary>True while the component serves a web designer, which shows no file dialogs.</summary>
		internal bool WebDesignerMode { get; set; }
		#endregion

		#region automatic printing and designing
		/// <summary>
		/// Prints from <see cref="DataSource"/>: labels and cards record by record, lists through the
		/// relational print loop. The project type comes from AutoProjectType, which Print has set to the
		/// type resolved for the project file.
		/// </summary>
		protected virtual void AutoPrint(LlProject projectType, string projectFile, bool showFileSelect, LlPrintMode printMode, LlBoxType boxType, string dialogTitle, bool showPrintOptions, string tempPath)
		{
			LlProject type = AutoProjectType & LlProject.ListProjectTypeMask;
			if (type == LlProject.Label || type == LlProject.Card)
			{
				PrintLabelFromRelationalDataSource(GetDataProvider(), projectFile, showFileSelect, printMode, boxType, dialogTitle, showPrintOptions, tempPath, type);
			}
			else
			{
				PrintReportFromRelationalDataSource(GetDataProvider(), projectFile, showFileSelect, printMode, boxType, dialogTitle, showPrintOptions, tempPath);
			}
		}

		/// <summary>Designs a project for <see cref="DataSource"/>.</summary>
		protected virtual void AutoDesign(string designerTitle, LlProject projectType, string projectFile, bool showFileSelect)
		{
			if (AutoFileAlsoNew)
			{
				projectType |= LlProject.FileAlsoNew;
			}

			LlProject type = projectType & LlProject.ListProjectTypeMask;
			if (type == LlProject.Label || type == LlProject.Card)
			{
				DesignLabelFromRelationalDataSource(GetDataProvider(), designerTitle, projectType, projectFile, showFileSelect);
			}
			else
			{
				DesignFromRelationalDataSource(GetDataProvider(), designerTitle, projectType, projectFile, showFileSelect);
			}
		}

		/// <summary>Designs for a web designer; the relational design paths skip the dialogs in this mode.</summary>
		private void WebDesignerDesign(string designerTitle, LlProject projectType, string projectFile, bool showFileSelect)
		{
			AutoDesign(designerTitle, projectType, projectFile, false);
		}

		/// <summary>Tells the engine whether drilldown reports are offered.</summary>
		private void InitDrillDown()
		{
			Core.LlSetOption(LlOption.DrilldownAvailable, DrilldownAvailable ? 1 : 0);
		}

		/// <summary>
		/// Asks the engine for the report parameter notifications when someone receives them: a handler
		/// of the parameter events, or a data source whose parameters are bound.
		/// </summary>
		private void InitReportParameterPrinting()
		{
			ISupportsParameters parameterizedProvider = DataSource as ISupportsParameters;
			bool wanted = ReportParametersCollected != null || ReportParametersCollectionFinished != null
				|| (parameterizedProvider != null && parameterizedProvider.IsParametrized && parameterizedProvider.ParameterBinder.HasBindings);
			Core.LlSetOption(LlOption.ReportParameterNotifications, wanted ? 1 : 0);
		}

		/// <summary>
		/// Runs the print jobs of the designer's preview and export: the designer hands over a temporary copy
		/// of its project, which is printed with the data source at once (the designer prints single-threaded).
		/// </summary>
		private void AutoDesignerPrintJobHandler(object sender, DesignerPrintJobEventArgs e)
		{
			switch (e.Function)
			{
				case 1: // start
					var options = new DesignerPrintJobOptions
					{
						ProjectFile = e.ProjectFileName,
						OriginalProjectFile = e.OriginalProjectFileName,
						Destination = string.IsNullOrEmpty(e.ExportFormat) ? LlPrintMode.PreviewControl : LlPrintMode.Export,
						BoxType = LlBoxType.None,
						FixedExportFormat = e.ExportFormat,
						SuppressDialog = e.WithoutDialog,
						PageCount = e.MaxPages,
						ControlHandle = e.PreviewControlHandle,
						EventHandle = e.EventHandle
					};
					RunningPrintJobsInSingleThreadedMode.Push(GetCurrentThreadId());
					Core.Options = options;
					try
					{
						AutoPrint(AutoProjectType, e.ProjectFileName, false, options.Destination, options.BoxType, AutoDialogTitle, false, Core.TempPath);
					}
					finally
					{
						Core.Options = null;
						RunningPrintJobsInSingleThreadedMode.Pop();
					}
					e.ReturnValue = 1;
					break;
				case 3: // is the job still running?
					e.ReturnValue = RunningPrintJobsInSingleThreadedMode.Count != 0 ? 1 : 0;
					break;
				default: // abort or finalize: the job has already ended
					e.ReturnValue = 1;
					break;
			}
		}
		#endregion

		/// <summary>
		/// Starts (function 1) or ends (function 2) a job the engine hands over: a triggered export when a
		/// TriggerPrint registered its report, a drilldown report into the preview otherwise.
		/// </summary>
		internal void RunDrilldownJob(DrilldownJobEventArgs e)
		{
			string reportId = e.ProjectFileName;
			if (e.Function == 2)
			{
				lock (drillDownWorkers)
					drillDownWorkers.Remove(e.JobId);
				TriggeredPrintJobInfos.Remove(reportId);
				e.ReturnValue = 1;
				return;
			}

			DrilldownPrintJobOptions options;
			if (TriggeredPrintJobInfos.TryGetValue(reportId, out TriggeredPrintJobInfo info))
			{
				options = new TriggeredPrintJobOptions { ReportId = reportId, ExportFormat = e.ExportFormat, ExportPath = info.ExportPath, ExportFile = info.ExportFile, Destination = LlPrintMode.Export };
			}
			else
			{
				options = new DrilldownPrintJobOptions { Destination = LlPrintMode.PreviewControl };
				if (!string.IsNullOrEmpty(e.ChildKey))
					options.FilterString = string.Format("{0} = '{1}'", e.ChildKey, e.KeyValue.Replace("'", "''"));
			}
			options.JobId = e.JobId;
			options.ProjectFile = reportId;
			options.BoxType = LlBoxType.None;
			options.DataSource = GetDataProvider();
			options.TableName = e.TableName;
			options.RelationName = e.RelationName;
			options.ParentTableName = e.ParentTableName;
			options.ParentKey = e.ParentKey;
			options.ChildKey = e.ChildKey;
			options.KeyValue = e.KeyValue;
			options.PreviewFileName = e.PreviewFileName;
			options.TooltipText = e.TooltipText;
			options.UserParameter = e.UserParameter;
			options.WindowHandle = e.WindowHandle;
			options.AttachInfo = e.AttachInfo;

			var worker = new ListLabelDrilldownWorker(this, options);
			lock (drillDownWorkers)
				drillDownWorkers[e.JobId] = worker;
			worker.Run();
			e.ReturnValue = 1;
		}

		/// <summary>
		/// Restricts the table of a drilldown job to the children of the clicked row: a table with advanced
		/// filtering gets the key condition in its own syntax, with the key value (of the key column's type) as
		/// parameter; any other table, or a key that is no column of the table, the filter text.
		/// </summary>
		private static void ApplyDrilldownFilter(ITable table, DrilldownPrintJobOptions options)
		{
			var filtering = table as IAdvancedFiltering;
			ITableColumn column = filtering == null ? null : table.SchemaRow.Columns.FirstOrDefault(c => c.ColumnName == options.ChildKey);
			if (column == null)
			{
				table.ApplyFilter(options.FilterString);
				return;
			}
			object name = null, index = 0;
			object field = filtering.TranslateFilterSyntax(LlExpressionPart.Field, ref name, 1, new object[] { options.ChildKey });
			object value = filtering.TranslateFilterSyntax(LlExpressionPart.Text, ref index, 1, new object[] { options.KeyValue });
			string condition = (string)filtering.TranslateFilterSyntax(LlExpressionPart.RelationEqual, ref name, 2, new[] { field, value });
			filtering.ApplyAdvancedFilter(condition, new[] { Convert.ChangeType(options.KeyValue, column.DataType, CultureInfo.InvariantCulture) });
		}

		#region IDesignerFunctionEnumeration, IDesignerObjectEnumeration
		int IDesignerFunctionEnumeration.GetFirst(out IDesignerFunction item)
		{
			m_DesignerFunctionEnumerator = _designerFunctions.GetEnumerator();
			return ((IDesignerFunctionEnumeration)this).GetNext(out item);
		}

		int IDesignerFunctionEnumeration.GetNext(out IDesignerFunction item)
		{
			item = null;
			if (m_DesignerFunctionEnumerator == null || !m_DesignerFunctionEnumerator.MoveNext())
				return 1;
			item = m_DesignerFunctionEnumerator.Current;
			return 0;
		}

		int IDesignerObjectEnumeration.GetFirst(out IDesignerObject item)
		{
			m_DesignerObjectEnumerator = _designerObjects.GetEnumerator();
			return ((IDesignerObjectEnumeration)this).GetNext(out item);
		}

		int IDesignerObjectEnumeration.GetNext(out IDesignerObject item)
		{
			item = null;
			if (m_DesignerObjectEnumerator == null || !m_DesignerObjectEnumerator.MoveNext())
				return 1;
			item = m_DesignerObjectEnumerator.Current;
			return 0;
		}
		#endregion
	}
}
