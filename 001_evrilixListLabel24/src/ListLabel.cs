using evrilix.ListLabel24.DataProviders;
using evrilix.ListLabel24.DesignerExtensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

#pragma warning disable CA1416

namespace evrilix.ListLabel24
{
	/// <summary>
	///         The main class of the List &amp; Label component
	/// </summary>
	[DefaultProperty("DataSource"), ToolboxItem(true), ToolboxBitmap(typeof(resfinder), "evrilix.ListLabel24.ListLabel.bmp"), DesignTimeVisible(true), DesignerCategory("Component"), Description("The main component used for printing, designing and exporting."), DefaultBindingProperty(""), ComplexBindingProperties("DataSource", "DataMember"), CLSCompliant(true), ComVisible(true)]
	public partial class ListLabel : Component, IDesignerFunctionEnumeration, IDesignerObjectEnumeration, IDisposable
	{
		/// <summary>
		///         Contains the list of relations between tables of current provider, called once on start of report printing/designing
		/// </summary>
		ReadOnlyCollection<ITableRelation> _relationsOfCurrentProvider;

		/// <summary>
		///         Contains the list of tables of current provider, called once on start of report printing/designing
		/// </summary>
		ReadOnlyCollection<ITable> _tablesOfCurrentProvider;

		#region Category names for properties

		private const string CategoryPrintDesign = "Print & Design methods";
		private const string CategoryDesigner = "Designer";
		private const string CategoryPreview = "Preview";
		private const string CategoryPrint = "Print";
		private const string CategoryRepres = "Representation Codes";
		private const string CategoryConfigurations = "Configurations";
		private const string CategoryData = "Data";

		#endregion

		protected const int OBJ_ENHMETAFILE = 13;
		protected const int OBJ_BITMAP = 7;
		#region Member variables

		LlCallbackHandler _callbackHandler;

		/// <summary>
		/// Handles 3D Text Dependencies 
		/// </summary>
		LlDialog3DText _dialog3DText;

		LlDialogFrame _dialogFrame;

		DesignerFunctionCollection _designerFunctions;
		DesignerObjectCollection _designerObjects;
		DesignerActionCollection _designerActions;

		bool _hasCompletedDesignerProjectLoad;
		bool _hasRefreshedReportParameters;
		LlDebug _debug;
		ListLabelExportOptions _exportOptions;
		ProjectParameters _projectParameters;
		FileExtensions _fileExtensions;
		LlCore _core;
		private int _creatingThreadId;
		ILlLogger _logger;
		private bool _disposed;
		private int _refCountLLXBase;
		private bool _isInRefresh;
		private DataBindingMode _databindingMode;

		ListLabelDesignerWorkspace internalDesignerWorkspace;

		private evrilix.ListLabel24.Repository.IRepository _fileRepository;

		private static int jobId;

		/// <summary>
		/// Worker for print jobs, used to cater for print progress notification, also the main component. Used when no native worker is available, default for native winforms components
		/// </summary>
		[Browsable(false)]
		private ListLabelPrintWorker _worker;

		/// <summary>
		///         The background thread used to initiate designer print jobs, only used with native workers, use BackgroundWorker for managed ones.
		/// </summary>
		Thread _designerPrintJobThread;

		private List<Component> _tableAdapters;

		private object m_DataSource;

		private bool _forceSingleThread;

		/// <summary>
		/// To hold the internal pointer to the data source when using interfaces.
		/// </summary>
		IDataProvider _dataProvider;

		DesignerFunctionCollection.DesignerFunctionEnumerator m_DesignerFunctionEnumerator;

		DesignerObjectCollection.DesignerObjectEnumerator m_DesignerObjectEnumerator;
		#endregion

		[Browsable(false), DefaultValue(2)]
		public int MaximumDataDefinitionRecursionDepth { get; set; }

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public bool UseTableSchemaForDesignMode { get; set; }
		#region Printing & Designing Relational Data
		/// <summary>
		///     Prints with a project predefined in Visual Designer through List &amp; Label using a list &amp; label sub table for a master-detail relation as data source. Instead of using PrintWithBox you can use the properties of the List &amp; Label component to print (see the other components for details).
		/// </summary>
		/// <remarks>
		///         With the parameter <c>projectFile</c> you either can specify which project should be printed or you can show a file selection dialog by setting the parameter <c>showFileSelect</c> to <c>true</c>. After this call <see cref="T:evrilix.ListLabel24.LlPrintMode">printMode</see> specifies the destination report should be printed to. You can specify an <see cref="T:evrilix.ListLabel24.LlBoxType">boxType</see> if you like to have progress or cancel outputs. You can also specify a dialogTitle that will then be shown on the parameter screen.
		///         If your data source is an object representing a master-detail relationship (<see cref="T:System.Data.DataSet">DataSet</see> or evrilix OptimizedStringCollection), you can specify which list should be detail, i.e. which one contains the data (<see cref="P:evrilix.ListLabel24.RelationalDataFunctions.ListLabelSubTable.DataMember">DataMember</see>).
		/// </remarks>
		[CLSCompliant(false)]
		protected virtual void PrintReportFromRelationalDataSource(IDataProvider dataSource, string projectFile, bool showFileSelect, LlPrintMode printMode, LlBoxType boxType, string dialogTitle, bool showPrintOptions, string tempPath)
		{
			// check passed data set
			if (dataSource != null)
			{
				if ((dataSource.Tables.Count <= 0))
				{
					throw new LL_NoData_Exception(Core.LoadString(33527));
				}
			}
			else
			{
				throw new ListLabelException("The passed object could not be converted into a data provider supported by List & Label, please check the object passed as datasource.");
			}
			// When print job options are present they override every destination and dialog
			// argument passed in.
			if (Core.Options != null)
			{
				projectFile = Core.Options.ProjectFile;
				showFileSelect = Core.Options.ShowFileSelect;
				showPrintOptions = Core.Options.ShowPrintOptions;
				printMode = Core.Options.Destination;
				boxType = Core.Options.BoxType;
			}

			bool isPreview = printMode == LlPrintMode.Preview;
			var backupIncrementalPreviewFlag = IncrementalPreview;
			int lRecordCount = 0;


			DisposableTable currentTable = null;

			// A drilldown job prints its own data source in place of the passed one and does not
			// set up drilldown again.
			if (Core.Options is DrilldownPrintJobOptions)
			{
				dataSource = (Core.Options as DrilldownPrintJobOptions).DataSource;
			}
			else
			{
				InitDrillDown();
			}
			// Call to do the initialization stuff
			InitReportParameterPrinting();
			InitPrintingFromRelationalDataSource(dataSource, projectFile, showFileSelect, printMode, dialogTitle, tempPath, LlProject.List);
			// Set instance property to the overloaded file name (if any)
			projectFile = Core.FileNamePendingPrint;

			try
			{
				IEnumerator<ITableRow> masterRows = null;

				bool MasterAsVariables = AutoMasterMode == LlAutoMasterMode.AsVariables;
				int currentRow = 0;
				// Master rows can only be passed as variables when a DataMember names the master
				// table.
				if (!string.IsNullOrEmpty(DataMember))
				{
					currentTable = DisposableTable.GetDisposableTable(dataSource.GetTable(DataMember));

					if (currentTable != null && currentTable.SupportsCount)
					{
						lRecordCount = currentTable.Count;
					}

				}
				else
				{
					MasterAsVariables = false;
				}
				PassDataStructureFromRelationalDataSource(dataSource, false);
				// Percentage progress is only possible when the first table can report its row
				// count; meter box types are swapped for a marquee otherwise.
				bool allowProgressPercent = _tablesOfCurrentProvider.Count > 0 && _tablesOfCurrentProvider[0].SupportsCount;
				if (!allowProgressPercent)
				{
					if ((boxType == LlBoxType.NormalMeter) || (boxType == LlBoxType.BridgeMeter) || (boxType == LlBoxType.StandardAbort))
					{
						// the alternatives for cancellation supply progress, so better set marquee as default
						boxType = LlBoxType.Marquee;
					}
				}
				LlBoxType lBoxType = boxType;
				// No progress box is shown in a web application, whatever box type was requested.
				if (IsRunningInWebApp())
				{
					lBoxType = LlBoxType.None;
				}
				// Start the printing functions
				Core.LlPrintWithBoxStart(LlProject.List, Core.FileNamePendingPrint, printMode, lBoxType, Core.GetActiveWindow(), dialogTitle);
				// Possibility to specify sorting and grouping for Master/detail (i.e. non interface!) printing.
				OnDefinePrintOptions(new EventArgs());
				if (printMode == LlPrintMode.Export || printMode == LlPrintMode.Preview || printMode == LlPrintMode.PreviewControl)
				{
					SetExportOptions(printMode);
				}

				string previewFileName = Core.LlGetOptionString(LlOptionString.PreviewFileName);
				string exportFormat = null;
				bool suppressPrinterDialog = false;
				if (Core.Options is DesignerPrintJobOptions)
				{
					exportFormat = (Core.Options as DesignerPrintJobOptions).FixedExportFormat;
					suppressPrinterDialog = (Core.Options as DesignerPrintJobOptions).SuppressDialog;
				}
				else if (Core.Options is TriggeredPrintJobOptions)
				{
					var localPrintJobOptions = Core.Options as TriggeredPrintJobOptions;
					exportFormat = localPrintJobOptions.ExportFormat;
					suppressPrinterDialog = true;
					Core.LlXSetParameter(LlExtensionType.Export, exportFormat, "Export.Path", localPrintJobOptions.ExportPath);
					Core.LlXSetParameter(LlExtensionType.Export, exportFormat, "Export.File", localPrintJobOptions.ExportFile);
					if (!string.IsNullOrEmpty(localPrintJobOptions.ShowResult))
					{
						Core.LlXSetParameter(LlExtensionType.Export, exportFormat, "Export.ShowResult", localPrintJobOptions.ShowResult);
					}
					// Triggered jobs export without prompts or progress output.
					Core.LlXSetParameter(LlExtensionType.Export, exportFormat, "Export.Quiet", "1"); // Quiet Mode, no progress notifcations or completion messages
					Core.LlSetOption(259, 1); // Autostart

				}
				if (!string.IsNullOrEmpty(exportFormat))
				{
					Core.LlPrintSetOptionString(LlPrintOptionString.Export, exportFormat);
				}
				if (!suppressPrinterDialog)
				{
					if (showPrintOptions && !IsRunningInWebApp())
					{
						Core.LlPrintSetOption(LlPrintOption.Dialog_OnlyPrinterCopies, 1);
						Core.LlPrintOptionsDialog(Core.GetActiveWindow(), dialogTitle);
						if (printMode != LlPrintMode.PreviewControl)
						{
							// make sure LL considers changed print destination
							isPreview = Core.LlPrintGetOption(LlPrintOption.Dialog_Destination) == (int)LlPrintDialogDestination.Preview;
						}
					}
				}
				string actualPrinterName;
				string printerPort;
				string actualDialogTitle;
				actualPrinterName = string.Empty;
				printerPort = string.Empty;
				Core.LlPrintGetPrinterInfo(ref actualPrinterName, ref printerPort);
				if (string.IsNullOrEmpty(dialogTitle))
				{
					actualDialogTitle = actualPrinterName;
				}
				else
				{
					actualDialogTitle = dialogTitle;
				}

				if (MasterAsVariables)
				{
					masterRows = currentTable.Rows.GetEnumerator();
					// Master-as-variables needs at least one master row; an empty table ends the
					// job it started with a no-data error.
					if (masterRows.MoveNext())
					{
						using (var currentRowWrapper = new DisposableTableRow(masterRows.Current))
						{
							DefineData(dataSource, currentRowWrapper, 0);
						}
					}
					else
					{
						masterRows.Dispose();
						Core.LlPrintAbort();
						throw new LL_NoData_Exception("Database contains no data or is not accessible.");
					}
				}

				int firstPage = MasterAsVariables ? 1 : 0;
				OnAutoDefineNewPage(new AutoDefineNewPageEventArgs(false));
				try
				{
					while (!Core.LlPrint())
					{
						OnAutoDefineNewPage(new AutoDefineNewPageEventArgs(false));
					}
				}
				catch (LL_CannotCreateTempFile_Exception)
				{
					// Add some info
					DisposableTable.TryDispose(ref currentTable);
					// The rights error is re-thrown with an explanation after releasing the master
					// table.
					throw new LL_CannotCreateTempFile_Exception("No sufficient rights to create a file. When printing to export, make sure you have assigned sufficient rights to Export.Path and Export.File");
				}

				// Runs once per master record when master rows are passed as variables; otherwise
				// the loop body runs a single time and exits through the break below.
				while (Core.LlPrintGetOption(LlPrintOption.PageIndex) <= Core.LlPrintGetOption(LlPrintOption.LastPage))
				{
					int rootTableNo = 0;
					int lresult = 0;
					string lTableName = string.Empty;
					DisposableTable detailTable = null;
					try
					{
						if (Core.LlPrintDbGetRootTableCount() != 0)
						{
							// Repeats while the print engine returns -996, which here means
							// another root table of the project is waiting to be filled on the
							// same page sequence.
							do
							{
								lTableName = Core.LlPrintDbGetCurrentTable();
								if (string.IsNullOrEmpty(lTableName))
								{
									break;
								}
								if (lTableName == "LLStaticTable")
								{
									lresult = Core.LlPrintFields();
									// -998 asks for the page to be reset for preview; the page
									// variables are defined again and LlPrint is called before the
									// fields are retried, otherwise the retry would run against a
									// stale page.
									while (lresult == LlErrorCode.RepeatData)
									{
										// preview reset page req.
										OnAutoDefineNewPage(new AutoDefineNewPageEventArgs(false));
										Core.LlPrint(); // Preview Reset
										lresult = Core.LlPrintFields();
									}
									lresult = Core.LlPrintFieldsEnd();
									while (lresult == LlErrorCode.RepeatData)
									{
										// preview reset page req.
										OnAutoDefineNewPage(new AutoDefineNewPageEventArgs(false));
										lresult = Core.LlPrintFieldsEnd();
									}
								}
								else
								{
									string sSortOrder = Core.LlPrintDbGetCurrentTableSortOrder();
									IEnumerator<ITableRow> detailRows;
									// the table of the previous root table is done
									DisposableTable.TryDispose(ref detailTable);

									lock (_lockObject)
									{
										// With master rows as variables a related table's rows
										// come from the current master row's children; any other
										// table is read whole from the provider.
										if (MasterAsVariables && !string.IsNullOrEmpty(Core.LlPrintDbGetCurrentTableRelation()))
										{
											using (var currentRowWrapper = new DisposableTableRow(masterRows.Current))
											{
												// The child table is taken before the row wrapper is
												// disposed; the relation name must be known to the
												// provider.
												detailTable = DisposableTable.GetDisposableTable(currentRowWrapper.GetChildTable(dataSource.GetRelation(Core.LlPrintDbGetCurrentTableRelation())));
											}

											if (detailTable == null)
											{
												throw new LL_BadDatabaseStructure_Exception("GetChildTable() did not return any data.");
											}
										}
										else
										{
											detailTable = DisposableTable.GetDisposableTable(dataSource.GetTable(lTableName));
											// reset filter on sorting only tables
											if (detailTable.SupportsFiltering)
											{
												// Clears a filter left from an earlier pass, since
												// the same table object may be reused for
												// sorting-only tables.
												detailTable.ApplyFilter(string.Empty);
											}
										}

										var drilldownJobOptions = Core.Options as DrilldownPrintJobOptions;
										if (drilldownJobOptions != null)
										{
											// A drilldown job filters only the table it was
											// started for; other tables print unfiltered.
											if (drilldownJobOptions.TableName == detailTable.TableName)
											{
												ApplyDrilldownFilter(detailTable.Table, drilldownJobOptions);
											}
										}
										if (!string.IsNullOrEmpty(sSortOrder) && detailTable != null)
										{
											detailTable.ApplySort(sSortOrder);
										}

										CheckAndApplyAdvancedFilter(detailTable.Table);


										rootTableNo++;
										detailRows = detailTable.Rows.GetEnumerator();
									}
									// firstPage is 1 with master variables, so detail tables print
									// at level 1 and no root-table progress is reported from them;
									// progress then comes from the master loop below.
									lresult = PrintInterfaceTable(dataSource, detailRows, detailTable.Table, firstPage, rootTableNo, actualDialogTitle, boxType);
								}
							} while (lresult == LlErrorCode.TableChange);
						}
					}
					finally
					{
						DisposableTable.TryDispose(ref detailTable);
					}

					if (MasterAsVariables)
					{
						currentRow++;
						if (masterRows.MoveNext())
						{
							if (allowProgressPercent)
							{
								// Progress over master records: record 5 of 20 gives 25 percent.
								int percent = Convert.ToInt32(((double)currentRow / (double)lRecordCount) * 100);
								if (NotifyProgress != null)
								{
									NotifyProgressEventArgs e = new NotifyProgressEventArgs(ref actualDialogTitle, percent, NotifyProgressEventType.PrintProgress);
									OnNotifyProgress(e);
								}
								Core.LlPrintSetBoxText(actualDialogTitle, percent);
							}
							// Values in static variables aren't reset so do it manually
							Core.LlPrintResetProjectState();

							using (var currentRowWrapper = new DisposableTableRow(masterRows.Current))
							{
								DefineData(dataSource, currentRowWrapper, 0);
							}
							OnAutoDefineNewPage(new AutoDefineNewPageEventArgs(false));
							// LlPrint returns false while a page is still being started, so the
							// page variables are defined again until it succeeds.
							while (!Core.LlPrint())
							{
								OnAutoDefineNewPage(new AutoDefineNewPageEventArgs(false));
							}
						}
						else
						{
							break;
						}
					}
					else
					{
						break;
					}
				}
				if (Core.LlPrintGetOption(LlPrintOption.PageIndex) > Core.LlPrintGetOption(LlPrintOption.LastPage))
				{
					// Abort pending async preview printing thread
					if (Core != null)
					{
						if (AutoDestination == LlPrintMode.PreviewControl)
						{
							Core.LlPrintAbort();
						}
					}
				}
				if (allowProgressPercent == true)
				{
					// send the 100% notification once
					if (NotifyProgress != null)
					{
						NotifyProgressEventArgs e = new NotifyProgressEventArgs(ref actualDialogTitle, 100, NotifyProgressEventType.PrintProgress);
						OnNotifyProgress(e);
					}
				}
				Core.LlPrintEnd(0);
				if (masterRows != null)
				{
					masterRows.Dispose();
				}
				// After printing, preview to the user
				if (string.IsNullOrEmpty(previewFileName))
				{
					// Without an explicit preview file, the preview sits next to the project file
					// with the .ll extension; with a temp path only the file name is kept.
					previewFileName = System.IO.Path.ChangeExtension(projectFile, ".ll");
				}
				if (!string.IsNullOrEmpty(tempPath))
				{
					string fileName = Path.GetFileName(previewFileName);
					previewFileName = Path.Combine(tempPath, fileName);
				}
				if (isPreview)
				{
					Core.LlPreviewDisplay(previewFileName, string.Empty, Core.GetActiveWindow());
					// The preview files are deleted once the preview has been shown.
					Core.LlPreviewDeleteFiles(previewFileName, string.Empty);
				}
				if (printMode == LlPrintMode.PreviewControl && !IncrementalPreview)
				{
					IncrementalPreview = backupIncrementalPreviewFlag;
				}
			}
			finally
			{
				DisposableTable.TryDispose(ref currentTable);
			}
		}

		/// <summary>
		/// Applies the filter the print engine reports for the current table, only when the table
		/// supports advanced filtering and the filter is not empty.
		/// </summary>
		private void CheckAndApplyAdvancedFilter(ITable table)
		{
			var filterTable = table as IAdvancedFiltering;
			if (filterTable != null)
			{
				object filter = "";
				object filterParameters = null;
				Core.LlPrintDbGetCurrentTableFilter(ref filter, ref filterParameters);
				if ((filter != null) && !string.IsNullOrEmpty(filter.ToString()))
				{
					filterTable.ApplyAdvancedFilter(filter.ToString(), filterParameters as object[]);
				}
			}

		}

		/// <summary>
		/// Prints every row of a table, descends into nested tables, and returns the engine's last
		/// result so the caller can tell whether another table follows.
		/// </summary>
		protected int PrintInterfaceTable(IDataProvider dataSource, IEnumerator<ITableRow> rowsEnumerator, ITable table, int level, int currentTableNo, string printBoxInfo, LlBoxType boxType)
		{
			int retVal = 0;
			int tablesCount = Core.LlPrintDbGetRootTableCount();
			DisposableTableRow disposableCurrentRow = null;
			try // to ensure Dispose is called on IEnumerator<ListLabelConnectionInterface.ITableRow>
			{
				if (rowsEnumerator.MoveNext())
				{
					// Integer division; with 3 root tables each table gets 33, so the total
					// progress stays just under 100 until the final 100% notice is sent.
					int percentPerTable = Convert.ToInt32(100 / tablesCount);
					int currentRow = 0;
					int lastProgressValue = -1;
					int rowCount = 0;
					if (level == 0 && table.SupportsCount)
					{
						rowCount = table.Count;
					}
					do
					{

						try
						{
							disposableCurrentRow = new DisposableTableRow(rowsEnumerator.Current);
							DefineData(dataSource, disposableCurrentRow, level);
						}
						catch (ArgumentOutOfRangeException)
						{
							//previous filled fields are not cleared, thus resulting in side effects on the report
							//so just abort the loop
							if (disposableCurrentRow != null)
							{
								disposableCurrentRow.Dispose();
								disposableCurrentRow = null;
							}
							break;
						}


						if (level == 0 && table.SupportsCount)
						{
							int percent;
							if (rowCount == 0)
							{
								percent = 100;
							}
							else
							{
								// Each root table gets an equal share of the progress range: with
								// 2 root tables percentPerTable is 50, so row 30 of 60 in the
								// second table gives 50 * 1 + 25 = 75.
								percent = (percentPerTable * ((currentTableNo - 1)) + (Convert.ToInt32((currentRow / ((double)rowCount)) * (double)percentPerTable)));
							}
							if (NotifyProgress != null)
							{
								NotifyProgressEventArgs e = new NotifyProgressEventArgs(ref printBoxInfo, percent, NotifyProgressEventType.PrintProgress);
								OnNotifyProgress(e);
							}
							if (percent != lastProgressValue)
							{
								Core.LlPrintSetBoxText(printBoxInfo, percent);
								lastProgressValue = percent;
							}
						}
						else
						{
							if (!table.SupportsCount)
							{
								Core.LlPrintSetBoxText(printBoxInfo, 0);
							}
						}

						OnAutoDefineNewLine(new AutoDefineNewLineEventArgs(false));
						retVal = Core.LlPrintFields();
						while (retVal == LlErrorCode.RepeatData)
						{
							// preview reset page req.
							OnAutoDefineNewPage(new AutoDefineNewPageEventArgs(false));
							Core.LlPrint(); // Preview Reset
							OnAutoDefineNewLine(new AutoDefineNewLineEventArgs(false));
							retVal = Core.LlPrintFields();
						}
						// Past the last requested page; the rest of the rows are skipped and, for
						// the preview control, the async preview thread is stopped.
						if (Core.LlPrintGetOption(LlPrintOption.PageIndex) > Core.LlPrintGetOption(LlPrintOption.LastPage))
						{
							// Abort pending async preview printing thread
							if (Core != null)
							{
								if (AutoDestination == LlPrintMode.PreviewControl)
								{
									Core.LlPrintAbort();
								}
							}
							break;
						}

						// -996 after a line means a nested table or a static table has to be
						// processed before the next row of this table.
						while (retVal == LlErrorCode.TableChange)
						{
							if (Core.LlPrintDbGetCurrentTable() == "LLStaticTable")
							{
								retVal = Core.LlPrintFields();
								while (retVal == LlErrorCode.RepeatData)
								{
									// preview reset page req.
									OnAutoDefineNewPage(new AutoDefineNewPageEventArgs(false));
									Core.LlPrint(); // Preview Reset
									retVal = Core.LlPrintFields();
								}
								retVal = Core.LlPrintFieldsEnd();
								while (retVal == LlErrorCode.RepeatData)
								{
									// preview reset page req.
									OnAutoDefineNewPage(new AutoDefineNewPageEventArgs(false));
									retVal = Core.LlPrintFieldsEnd();
								}
							}
							else
							{
								// process nested tables
								ITableRelation relation = dataSource.GetRelation(Core.LlPrintDbGetCurrentTableRelation());
								if (relation == null)
								{
									LLException.CheckReturn(LlErrorCode.BadDatabaseStructure);
								}
								IEnumerator<ITableRow> subRowsEnumerator = null;
								DisposableTable childTable = null;

								try
								{
									lock (_lockObject)
									{
										// Cross-provider relations resolve their child table from
										// the current row themselves instead of using the row's
										// own child lookup.
										if (relation is ICrossProviderTableRelation)
										{
											childTable = DisposableTable.GetDisposableTable((relation as ICrossProviderTableRelation).ResolveChildTable(disposableCurrentRow));
										}
										else
										{
											childTable = DisposableTable.GetDisposableTable(disposableCurrentRow.GetChildTable(relation));
										}

										if (childTable != null)
										{
											string sSortOrder = Core.LlPrintDbGetCurrentTableSortOrder();
											if (!string.IsNullOrEmpty(sSortOrder))
											{
												childTable.ApplySort(sSortOrder);
											}
											CheckAndApplyAdvancedFilter(childTable.Table);

											subRowsEnumerator = childTable.Rows.GetEnumerator();
										}
									}

									if (childTable != null)
									{
										// Recursion for the nested table: level grows by one, so
										// progress is only reported for root tables, and table
										// number 0 keeps it out of the per-table progress
										// calculation.
										retVal = PrintInterfaceTable(dataSource, subRowsEnumerator, childTable.Table, level + 1, 0, printBoxInfo, boxType);
									}
									else
									{
										// No child data: the nested table is closed at once so the
										// engine can continue with the parent.
										retVal = Core.LlPrintFieldsEnd();
										while (retVal == LlErrorCode.RepeatData)
										{
											// preview reset page req.
											OnAutoDefineNewPage(new AutoDefineNewPageEventArgs(false));
											retVal = Core.LlPrintFieldsEnd();
										}
									}
								}
								finally
								{
									DisposableTable.TryDispose(ref childTable);
								}
							}
						}

						currentRow++;
						disposableCurrentRow.Dispose();
						disposableCurrentRow = null;


					} while (rowsEnumerator.MoveNext());
				}

				retVal = Core.LlPrintFieldsEnd();
				while (retVal == LlErrorCode.RepeatData)
				{
					// preview reset page req.
					OnAutoDefineNewPage(new AutoDefineNewPageEventArgs(false));
					retVal = Core.LlPrintFieldsEnd();
				}
				return retVal;
			}
			finally
			{
				if (disposableCurrentRow != null)
				{
					disposableCurrentRow.Dispose();
					disposableCurrentRow = null;
				}

				// The enumerator is always disposed here, including on early break or exception,
				// so callers pass ownership of it.
				rowsEnumerator.Dispose();
			}
		}
		#endregion
		#region Designing
		/// <summary>
		/// Design the Layout of a Report using a relational data source.
		/// </summary>
		/// <remarks>
		/// The function starts the Designer with a relational data source.
		/// Supports print design of data sources defined with <see cref="T:evrilix.ListLabel24.RelationalDataFunctions.ListLabelAbstractSubTable">ListLabelAbstractSubTable</see> objects.
		/// </remarks>
		protected virtual void DesignFromRelationalDataSource(IDataProvider dataSource, string designerTitle, LlProject projectType, string projectFile, bool showFileSelect)
		{
			// check passed data set
			if (dataSource != null)
			{
				if ((dataSource.Tables.Count <= 0))
				{
					throw new LL_NoData_Exception(Core.LoadString(33527));
				}
			}
			else
			{
				throw new ListLabelException("The passed object could not be converted into a data provider supported by List & Label, please check the object passed as datasource.");
			}
			if (IsRunningInWebApp())
			{
				throw new LL_NoWebDesigner_Exception("The Designer is not available in web applications. Make sure to deploy predefined projects or a Winforms application for design.");
			}

			_relationsOfCurrentProvider = dataSource.Relations;
			_tablesOfCurrentProvider = dataSource.Tables;

			if (DrilldownAvailable == true)
			{
				InitDrillDown();
			}
			//call to do the initialization stuff
			InitReportParameterPrinting();
			PassDataStructureFromRelationalDataSource(dataSource, true);
			// When the provider has no base table the designer can use, it ignores base tables and
			// is offered either the provider's list or the first table.
			if (!dataSource.SupportsAnyBaseTable)
			{
				//if no supported base tables are contained, allow offering all one can come up with
				Core.LlSetOption(172, 1); // designer ignores base table
				if (dataSource is ISupplyBaseTables)
				{
					ReadOnlyCollection<string> tables = (dataSource as ISupplyBaseTables).GetBaseTableList();
					string tableEnumeration = string.Empty;
					foreach (string table in tables)
					{
						tableEnumeration += table + "\t";
					}
					// remove trailing tab
					tableEnumeration = tableEnumeration.Remove(tableEnumeration.Length - 1);
					Core.LlSetOptionString(52, tableEnumeration); // designer base table
				}
				else
				{
					Core.LlSetOptionString(52, dataSource.Tables[0].TableName); // designer base table
				}
			}
			//Handle the project settings
			string actualProjectFile = projectFile ?? string.Empty;
			if (!WebDesignerMode)
			{
				if (showFileSelect)
				{
					Core.LlSelectFileDlgTitleEx(Core.GetActiveWindow(), designerTitle, projectType, ref actualProjectFile);
				}
				if (SaveFilename != null)
				{
					OnSaveFilename(new SaveFilenameEventArgs(actualProjectFile, false));
				}
			}

			// The new-file flag only affects the file selection dialog and is cleared before the
			// designer starts.
			projectType = projectType & ~(LlProject.FileAlsoNew);
			object backupPreviewControl = null;
			// The designer preview tab prints through its own preview control and a
			// single-threaded designer print job; these settings are undone after the designer
			// closes.
			if (AutoDesignerPreview == true)
			{
				backupPreviewControl = PreviewControl;
				// use special Previewer on Designer Preview Tab
				PreviewControl = "LLDesignerPreview";
				Core.LlSetOption(LlOption.DesignerPreviewParameter, 1);
				Core.LlSetOption(LlOption.DesignerExportParameter, 1);
				Core.LlSetOption(LlOption.DesignerPrintSingleThreaded, 1);
				DesignerPrintJob += AutoDesignerPrintJobHandler;
			}
			try
			{
				Core.LlDefineLayout(Core.GetActiveWindow(), designerTitle, projectType, actualProjectFile);
			}
			finally
			{
				// For an in-place designer the preview settings and the base-table option are left
				// on, since the designer is still open when LlDefineLayout returns.
				if (AutoDesignerPreview == true && InplaceDesignerHandle == IntPtr.Zero)
				{
					PreviewControl = backupPreviewControl;
					DesignerPrintJob -= AutoDesignerPrintJobHandler;
					Core.LlSetOption(LlOption.DesignerPreviewParameter, 0);
					Core.LlSetOption(LlOption.DesignerExportParameter, 0);
				}
				if (InplaceDesignerHandle == IntPtr.Zero)
				{
					Core.LlSetOption(172, 0); // designer ignores base table
				}
			}
		}
		#endregion
		/// <summary>
		/// Table options tell the engine whether sort and filter expressions may be passed through
		/// to the table.
		/// </summary>
		internal LlTableOptions GetOptionsForTable(ITable table)
		{
			return (table.SupportsAdvancedSorting ? LlTableOptions.AccessSqlSortEnabled : LlTableOptions.None)
				| (table is IAdvancedFiltering ? LlTableOptions.AccessSqlFilterEnabled : LlTableOptions.None)
				;
		}
		private void CleanUpDataStructure()
		{
			Core.CleanUpDataStructure();
		}
	}
}
