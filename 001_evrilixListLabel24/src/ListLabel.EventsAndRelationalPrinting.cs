using System;
using System.Collections.Generic;
using System.ComponentModel;
using evrilix.ListLabel24.DataProviders;
using evrilix.ListLabel24.DesignerExtensions;

namespace evrilix.ListLabel24
{
    public partial class ListLabel : Component, IDesignerObjectEnumeration, IDesignerFunctionEnumeration
    {
        /// <summary>
        /// This event will be called when a field is declared in the databound mode. The parameters are supplied By Reference so that they could be modified.
        /// </summary>
        [Description("This event will be called when a field is declared in the databound mode. The parameters are supplied By Reference so that they could be modified.")]
        [LlCategory("Data")]
        public event AutoDefineElementHandler AutoDefineField;
        /// <summary>
        /// This event will be called when a variable is declared in the databound mode. The parameters are supplied By Reference so that they could be modified.
        /// </summary>
        [Description("This event will be called when a variable is declared in the databound mode. The parameters are supplied By Reference so that they could be modified.")]
        [LlCategory("Data")]
        public event AutoDefineElementHandler AutoDefineVariable;
        /// <summary>
        /// Will be called when a new table line is about to begin in the databound mode. Useful to define additional fields that could even be virtual (not from the database).
        /// </summary>
        [Description("Will be called when a new table line is about to begin in the databound mode. Useful to define additional fields that could even be virtual (not from the database).")]
        [LlCategory("Data")]
        public event AutoDefineNewLineHandler AutoDefineNewLine;
        /// <summary>
        /// Will be called when a new page is about to begin in the databound mode. Useful to define additional variables that could even be virtual (not from the database).
        /// </summary>
        [Description("Will be called when a new page is about to begin in the databound mode. Useful to define additional variables that could even be virtual (not from the database).")]
        [LlCategory("Data")]
        public event AutoDefineNewPageHandler AutoDefineNewPage;
        /// <summary>
        /// Will be called when a sort order is declared in the databound mode. Useful to suppress the table.
        /// </summary>
        [Description("Will be called when a sort order is declared in the databound mode. Useful to suppress the table.")]
        [LlCategory("Data")]
        public event AutoDefineDataItemHandler AutoDefineTable;
        /// <summary>
        /// Will be called when a sort order is declared in the databound mode. Useful to suppress the sort order.
        /// </summary>
        [Description("Will be called when a sort order is declared in the databound mode. Useful to suppress the sort order.")]
        [LlCategory("Data")]
        public event AutoDefineDataItemHandler AutoDefineTableSortOrder;
        /// <summary>
        /// Will be called when a data relation is declared in the databound mode. Useful to suppress the relation.
        /// </summary>
        [Description("Will be called when a data relation is declared in the databound mode. Useful to suppress the relation.")]
        [LlCategory("Data")]
        public event AutoDefineDataItemHandler AutoDefineTableRelation;

        /// <summary>
        /// This event is called by the methods Print or Design if no DataSource is assigned. All variables should be defined here.
        /// </summary>
        [Obsolete("This event is only available for compatibility reasons. It will likely be renamed or removed in future versions. Use DataBinding instead.")]
        [Description("This event is called by the methods Print or Design if no DataSource is assigned. All variables should be defined here.")]
        [LlCategory("Print & Design methods")]
        [Browsable(false)]
        public event DefineVariablesHandler DefineVariables;
        /// <summary>
        /// This event is called by the methods Print or Design if no DataSource is assigned for list typed projects. All fields should be defined here.
        /// </summary>
        [Obsolete("This event is only available for compatibility reasons. It will likely be renamed or removed in future versions. Use DataBinding instead.")]
        [Description("This event is called by the methods Print or Design if no DataSource is assigned for list typed projects. All fields should be defined here.")]
        [LlCategory("Print & Design methods")]
        [Browsable(false)]
        public event DefineFieldsHandler DefineFields;
        /// <summary>
        /// This event is called by the methods Print or Design for allowing any Options to be set after LlPrint[WithBox]Start.
        /// </summary>
        [Description("This event is called by the methods Print or Design for allowing any Options to be set after LlPrint[WithBox]Start.")]
        [LlCategory("Print & Design methods")]
        public event DefinePrintOptionsHandler DefinePrintOptions;
        /// <summary>
        /// This event can be used to provide an external help system.
        /// </summary>
        [Description("This event can be used to provide an external help system.")]
        [LlCategory("Designer")]
        public event ShowHelpHandler ShowHelp;
        /// <summary>
        /// This event can be used by the application to control which menu items and buttons are available in the Designer. The event is called when a menu is changed.
        /// </summary>
        [Description("This event can be used by the application to control which menu items and buttons are available in the Designer. The event is called when a menu is changed.")]
        [LlCategory("Designer")]
        public event EnableMenuHandler EnableMenu;
        /// <summary>
        /// This event can be used by the application to disable menu items and toolbar buttons. It is called whenever a menu is created.
        /// </summary>
        [Description("This event can be used by the application to disable menu items and toolbar buttons. It is called whenever a menu is created.")]
        [LlCategory("Designer")]
        public event ModifyMenuHandler ModifyMenu;
        /// <summary>
        /// This event can be used by the application to modify the page metafiles created by print.
        /// </summary>
        [Description("This event can be used by the application to modify the page metafiles created by print.")]
        [LlCategory("Designer")]
        [Browsable(false)]
        public event EventHandler<ModifyMetafileEventArgs> ModifyMetafile;
        /// <summary>
        /// This event can be used by the application to modify the preview file name for each part of a compound preview that is created via LlPrintResetProjectState(). This enables a selective splitting.
        /// </summary>
        [Description("This event can be used by the application to modify the preview file name for each part of a compound preview that is created via LlPrintResetProjectState(). This enables a selective splitting.")]
        [LlCategory("Designer")]
        [Browsable(false)]
        public event EventHandler<QueryFileNameForExportJobEventArgs> QueryFileNameForExportJob;
        /// <summary>
        /// This event can be used to save the page metafiles created by print.
        /// </summary>
        [Description("This event can be used to save the page metafiles created by print.")]
        [LlCategory("Designer")]
        [Browsable(false)]
        public event EventHandler<NotifyEmfPageEventArgs> NotifyMetafilePage;
        /// <summary>
        /// This event is triggered, if a menu item or toolbar button was clicked in the Designer.
        /// </summary>
        [Description("This event is triggered, if a menu item or toolbar button was clicked in the Designer.")]
        [LlCategory("Designer")]
        public event SelectMenuHandler SelectMenu;
        /// <summary>
        /// This event is used to query the status of the toolbar buttons in the stand alone real data preview.
        /// </summary>
        [Obsolete("This event will be removed in future versions. It is not supported anymore in Ribbon UI mode. Use LL.Core.LlViewerProhibitAction() instead.")]
        [Description("This event is used to query the status of the toolbar buttons in the stand alone real data preview.")]
        [LlCategory("Preview")]
        public event ViewerButtonStateHandler ViewerButtonState;
        /// <summary>
        /// This event is called if a button was clicked in the stand alone real data preview.
        /// </summary>
        [Description("This event is called if a button was clicked in the stand alone real data preview.")]
        [LlCategory("Preview")]
        public event ViewerButtonClickedHandler ViewerButtonClicked;
        /// <summary>
        /// This event can be used by the application to provide description texts for a variable or field.
        /// </summary>
        [Description("This event can be used by the application to provide description texts for a variable or field.")]
        [LlCategory("Designer")]
        public event VariableHelpTextHandler VariableHelpText;
        /// <summary>
        /// This event is called if an expression error was detected within a project.
        /// </summary>
        [Description("This event is called if an expression error was detected within a project.")]
        [LlCategory("Print")]
        public event ExpressionErrorHandler ExpressionError;
        /// <summary>
        /// This event is called if the last record passed was not printed because it did not match the filter condition.
        /// </summary>
        [Description("This event is called if the last record passed was not printed because it did not match the filter condition.")]
        [LlCategory("Print")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event FailsFilterHandler FailsFilter;
        /// <summary>
        /// This event allows the host application to modify the printer DC.
        /// </summary>
        [Description("This event allows the host application to modify the printer DC.")]
        [LlCategory("Print")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public event ChangeDCPropertiesCreateHandler ChangeDCPropertiesCreate;
        /// <summary>
        /// This event allows the host application to modify the printer DC.
        /// </summary>
        [Description("This event allows the host application to modify the printer DC.")]
        [LlCategory("Print")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public event ChangeDCPropertiesPageHandler ChangeDCPropertiesPage;
        /// <summary>
        /// This event allows the host application to modify the printer DC.
        /// </summary>
        [Description("This event allows the host application to modify the printer DC.")]
        [LlCategory("Print")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public event ChangeDCPropertiesDocHandler ChangeDCPropertiesDoc;
        /// <summary>
        /// An event indicating that a possibly time consuming operation with the objects will be performed.
        /// </summary>
        [Description("An event indicating that a possibly time consuming operation with the objects will be performed.")]
        [LlCategory("Designer")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public event InfoMeterHandler InfoMeter;
        /// <summary>
        /// This event can be used to modify the colouring of table lines, e.g. colour every second line. It is triggered if the property TableColoring is set to COLORING_PROGRAM or COLORING_DONTCARE.
        /// </summary>
        [Description("This event can be used to modify the colouring of table lines, e.g. colour every second line. It is triggered if the property TableColoring is set to COLORING_PROGRAM or COLORING_DONTCARE.")]
        [LlCategory("Print")]
        public event DrawTableLineHandler DrawTableLine;
        /// <summary>
        /// This event can be used to modify the colouring of table fields. It is triggered if TableColoring is set to COLORING_PROGRAM or COLORING_DONTCARE.
        /// </summary>
        [Description("This event can be used to modify the colouring of table fields. It is triggered if TableColoring is set to COLORING_PROGRAM or COLORING_DONTCARE.")]
        [LlCategory("Print")]
        public event DrawTableFieldHandler DrawTableField;
        /// <summary>
        /// This event can be used by the application to provide additional drawings on label- or card-projects. Important: No method resulting in output (e.g. LlPrint) may be called within the event.
        /// </summary>
        [Description("This event can be used by the application to provide additional drawings on label- or card-projects. Important: No method resulting in output (e.g. LlPrint) may be called within the event.")]
        [LlCategory("Print")]
        public event DrawProjectHandler DrawProject;
        /// <summary>
        /// This event can be used by the application to provide additional drawings on a page.
        /// </summary>
        [Description("This event can be used by the application to provide additional drawings on a page.")]
        [LlCategory("Print")]
        public event DrawPageHandler DrawPage;
        /// <summary>
        /// This event can be used by the application to influence the output of a certain object. The application itself can draw into the object rectangle or hide the object. Important: No method resulting in output (e.g. LlPrint) may be called within the event. 
        /// </summary>
        [Description("This event can be used by the application to influence the output of a certain object. The application itself can draw into the object rectangle or hide the object. Important: No method resulting in output (e.g. LlPrint) may be called within the event. ")]
        [LlCategory("Print")]
        public event DrawObjectHandler DrawObject;
        /// <summary>
        /// This event allows the application to provide one or two device contexts to use with the Designer and for printing.
        /// </summary>
        [Description("This event allows the application to provide one or two device contexts to use with the Designer and for printing.")]
        [LlCategory("Print")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public event HostPrinterHandler HostPrinter;
        /// <summary>
        /// Asks the application for the interpretation of the contents of the function External$ in an expression.
        /// </summary>
        [Description("Asks the application for the interpretation of the contents of the function External$ in an expression.")]
        [LlCategory("Print")]
        public event EvaluateHandler Evaluate;
        /// <summary>
        /// This event informs the application about the progress of the print job. For status codes, see JOB_STATUS_XXX constants in the Windows API documentation.
        /// </summary>
        [Description("This event informs the application about the progress of the print job. For status codes, see JOB_STATUS_XXX constants in the Windows API documentation.")]
        [LlCategory("Print")]
        public event PrintJobInfoHandler PrintJobInfo;
        /// <summary>
        /// This event is called if a project file is stored in the Designer.
        /// </summary>
        [Description("This event is called if a project file is stored in the Designer.")]
        [LlCategory("Designer")]
        public event SaveFilenameHandler SaveFilename;

        internal LlCallbackHandler GetCallback()
        {
            return _callbackHandler;
        }

        internal int OpenDesigners
        {
            get;
            set;
        }

        protected Dictionary<int, LlCore> CorePerThread
        {
            get { return _corePerThread; }
        }

        /// <summary>
        /// The PrintWithRelationalDataSourceComponent method print a project using an explicit List object
        /// as the source of the data.  Barcode, picture, and data-bound form fields are included. The designer
        /// is not displayed before printing starts, so you must specify the project name with ProjFile. If
        /// ShowFileSelect is true and ProjFile is a nonempty string, the file name dialog is shown with the
        /// file name being initialized to be ProjFile. You can use ShowFileSelect to select the project
        /// file to use for printing.
        /// </summary>
        protected virtual void PrintLabelFromRelationalDataSource(IDataProvider dataSource, string projectFile, bool showFileSelect,
            LlPrintMode printMode, LlBoxType boxType, string dialogTitle, bool showPrintOptions, string tempPath, LlProject projectType)
        {
            // A null provider and a provider with no tables are rejected before any print job is
            // started.
            if (dataSource != null)
            {
                if (dataSource.Tables.Count <= 0)
                    throw new LL_NoData_Exception(Core.LoadString(33527));
            }
            else
                throw new ListLabelException("The passed object could not be converted into a data provider supported by List & Label, please check the object passed as datasource.");

            // Job options set on the core override the passed arguments, so a designer-triggered
            // or scheduled job decides the file, destination and box type.
            if (Core.Options != null)
            {
                projectFile = Core.Options.ProjectFile;
                showFileSelect = Core.Options.ShowFileSelect;
                showPrintOptions = Core.Options.ShowPrintOptions;
                printMode = Core.Options.Destination;
                boxType = Core.Options.BoxType;
            }

            // predefined projects or file select
            bool bPreview = printMode == LlPrintMode.Preview;

            // Save original value of the property since it can get changed if printing to preview control via code
            bool incrementalPreservedSetting = IncrementalPreview;

            // define data structure for project, initialstart
            int totalRecordCount = 0;

            // This sets Core.FileNamePendingPrint, which can differ from the passed name after
            // file selection. Everything below uses the resolved name.
            InitPrintingFromRelationalDataSource(dataSource, projectFile, showFileSelect, printMode, dialogTitle, tempPath, projectType);
            projectFile = Core.FileNamePendingPrint;

            // compose the List & Label Datastructure as requested

            // clean database, define constants, tables and relations, etc...
            DisposableTable dt;
            bool clean = false;
            // With no DataMember the first table of the current provider is used, and it is not
            // disposed here. A table fetched by DataMember is flagged with 'clean' so that it is
            // disposed on every exit path.
            if (string.IsNullOrEmpty(DataMember))
                dt = DisposableTable.GetDisposableTable(_tablesOfCurrentProvider[0]);
            else
            {
                dt = DisposableTable.GetDisposableTable(dataSource.GetTable(DataMember));
                clean = true;
            }

            try
            {
                if (dt == null)
                    throw new LL_BadDatabaseStructure_Exception("DataMember table not found in datasource or no table exists at all.");

                if (DrilldownAvailable)
                    InitDrillDown();

                InitReportParameterPrinting();

                // The structure is cleared before this table is added, so fields from an earlier
                // job do not stay in the layout.
                CleanUpDataStructure();

                Core.LlDbAddTable(dt.TableName, GetOptionsForTable(dt.Table));

                DefineSortOrders(dt.Table);

                LlBoxType finalBoxType = boxType;
                // In a web application no progress box is shown, since there is no window to host
                // it.
                if (IsRunningInWebApp())
                    finalBoxType = LlBoxType.None;

                bool rowDefined = false;
                // Only the first row is used here. It declares the fields and variables with real
                // sample values before printing starts, and the loop exits right after it.
                foreach (var row in dt.Rows)
                {
                    using (DisposableTableRow disposableRow = new DisposableTableRow(row))
                    {
                        DefineData(dataSource, disposableRow, -1);
                    }
                    rowDefined = true;
                    break;
                }
                // An empty table falls back to the provider's schema row so the structure can
                // still be declared. Providers that do not implement a schema row end in
                // LL_NoData_Exception.
                if (!rowDefined)
                {
                    try
                    {
                        DefineData(dataSource, dt.SchemaRow, -1);
                    }
                    catch (NotImplementedException exc)
                    {
                        if (clean)
                            DisposableTable.TryDispose(ref dt);

                        throw new LL_NoData_Exception("No data found and SchemaRow not supported by DataSource", exc);
                    }
                }

                // The 'true' argument marks the first page definition, which comes before
                // LlPrintWithBoxStart. Later calls inside the loop pass false.
                OnAutoDefineNewPage(new AutoDefineNewPageEventArgs(true));
                Core.LlPrintWithBoxStart(projectType, Core.FileNamePendingPrint, printMode, finalBoxType, Core.GetActiveWindow(), dialogTitle);
                OnDefinePrintOptions(EventArgs.Empty);

                // set target path for preview/hardcopy
                if (printMode == LlPrintMode.Export || printMode == LlPrintMode.Preview || printMode == LlPrintMode.PreviewControl)
                    SetExportOptions(printMode);

                string sPreviewFile = Core.LlGetOptionString(LlOptionString.PreviewFileName);
                int copies = Core.LlPrintGetOption(LlPrintOption.Copies);
                string exportFormat = null;
                bool suppressDialog = false;
                // A designer-triggered job may fix the export format and turn off the options
                // dialog.
                if (Core.Options is DesignerPrintJobOptions)
                {
                    exportFormat = (Core.Options as DesignerPrintJobOptions).FixedExportFormat;
                    suppressDialog = (Core.Options as DesignerPrintJobOptions).SuppressDialog;
                }
                else if (Core.Options is TriggeredPrintJobOptions)
                {
                    // A triggered job always runs without a dialog. Export path, file and quiet
                    // mode are set for the chosen format, and the success message is hidden.
                    var cfg = Core.Options as TriggeredPrintJobOptions;
                    exportFormat = cfg.ExportFormat;
                    suppressDialog = true;

                    Core.LlXSetParameter(LlExtensionType.Export, exportFormat, "Export.Path", cfg.ExportPath);
                    Core.LlXSetParameter(LlExtensionType.Export, exportFormat, "Export.File", cfg.ExportFile);

                    // ShowResult is passed only when it is given, so the export default otherwise
                    // stays in place.
                    if (!String.IsNullOrEmpty(cfg.ShowResult))
                        Core.LlXSetParameter(LlExtensionType.Export, exportFormat, "Export.ShowResult", cfg.ShowResult);

                    Core.LlXSetParameter(LlExtensionType.Export, exportFormat, "Export.Quiet", "1");
                    Core.LlSetOption(LlOption.PreviewHideSuccessMessage, 1);
                }

                // The export format is set only when a job option supplies one. Otherwise the
                // destination chosen in the dialog or project stays in effect.
                if (!String.IsNullOrEmpty(exportFormat))
                    Core.LlPrintSetOptionString(LlPrintOptionString.Export, exportFormat);

                if (!suppressDialog)
                {
                    // print options dialog, unnecessary for Winforms preview to control projects
                    if (showPrintOptions && !IsRunningInWebApp())
                    {
                        // The dialog may change the printer and switch the output to preview.
                        Core.LlPrintOptionsDialog(Core.GetActiveWindow(), dialogTitle); // change printer and set to preview if desired
                        // The user may change the copies count and the destination in the dialog,
                        // so both are read again afterwards. For PreviewControl the destination is
                        // kept as it is.
                        copies = Core.LlPrintGetOption(LlPrintOption.Copies);
                        if (printMode != LlPrintMode.PreviewControl)
                            bPreview = Core.LlPrintGetOption(LlPrintOption.Dialog_Destination) == (int)LlPrintDialogDestination.Preview;
                    }
                }

                // One copy for each card or label. No multicopies will be done by List & Label
                if (!UseHardwareCopiesForLabels)
                    Core.LlPrintSetOption(LlPrintOption.Copies, 1);
                else
                    copies = 1;

                // start box printout
                string printerName = "";
                string printerPort = "";
                Core.LlPrintGetPrinterInfo(ref printerName, ref printerPort);
                string useprintername;
                if (String.IsNullOrEmpty(dialogTitle))
                    useprintername = printerName;
                else
                    useprintername = dialogTitle;

                // Without a known count, no percentage can be worked out. The box then shows the
                // name at 0 and the per-row update is skipped.
                if (!dt.SupportsCount)
                {
                    Core.LlPrintSetBoxText(useprintername, 0);
                }
                else totalRecordCount = dt.Count;

                // A sort order picked in the project is applied to the data before the rows are
                // enumerated.
                string sort = Core.LlPrintDbGetCurrentTableSortOrder();
                if (!String.IsNullOrEmpty(sort))
                    dt.ApplySort(sort);

                using (IEnumerator<ITableRow> rows = dt.Rows.GetEnumerator())
                {
                    if (rows != null && rows.MoveNext())
                    {
                        int rowCounter = 0;
                        int lastAmount = -1;
                        do
                        {
                            using (DisposableTableRow disposableRow = new DisposableTableRow(rows.Current))
                            {
                                DefineData(dataSource, disposableRow, -1);
                            }

                            if (dt.SupportsCount)
                            {
                                // Ratio before the current row is counted, so the first row
                                // reports 0 and the value reaches only (n-1)/n. Example: with 200
                                // records the 50th row (rowCounter 49) gives 49/200*100 = 24.5,
                                // which Convert.ToInt32 rounds to even, giving 24. The final 100
                                // is sent after the loop.
                                int ratioDone = Convert.ToInt32((rowCounter / (double)totalRecordCount) * 100d);
                                // no pause, we just call those handlers here

                                if (NotifyProgress != null)
                                {
                                    NotifyProgressEventArgs e = new NotifyProgressEventArgs(ref useprintername, ratioDone, NotifyProgressEventType.PrintProgress);
                                    OnNotifyProgress(e);
                                }

                                // The box text is updated only when the whole percentage changes,
                                // so a run of 10,000 rows makes at most 101 box updates instead of
                                // 10,000.
                                if (ratioDone != lastAmount)
                                {
                                    Core.LlPrintSetBoxText(useprintername, ratioDone);
                                    lastAmount = ratioDone;
                                }

                            }
                            OnAutoDefineNewPage(new AutoDefineNewPageEventArgs(false));

                            try
                            {
                                // Each record is printed up to 'copies' times, but the loop stops
                                // early once the page index has passed the last page, so extra
                                // copies are never started past the page range.
                                for (int i = 0; i < copies && Core.LlPrintGetOption(LlPrintOption.PageIndex) <= Core.LlPrintGetOption(LlPrintOption.LastPage); i++)
                                {
                                    // LlPrint returns false when it starts a new page for the same
                                    // record. Variables are defined again for that page and the
                                    // same record is printed again until it fits.
                                    while (!Core.LlPrint())
                                        OnAutoDefineNewPage(new AutoDefineNewPageEventArgs(false));
                                }
                            }
                            catch (LL_CannotCreateTempFile_Exception)
                            {
                                if (clean)
                                    DisposableTable.TryDispose(ref dt);

                                throw new LL_CannotCreateTempFile_Exception("No sufficient rights to create a file. When printing to export, make sure you have assigned sufficient rights to Export.Path and Export.File");
                            }

                            // Once the page index passes the last page, no further records are
                            // read. In PreviewControl mode the job is also aborted before leaving
                            // the loop.
                            if (Core.LlPrintGetOption(LlPrintOption.PageIndex) > Core.LlPrintGetOption(LlPrintOption.LastPage))
                            {
                                if (Core == null || AutoDestination != LlPrintMode.PreviewControl)
                                    break;

                                Core.LlPrintAbort();
                                break;
                            }
                            else
                            {
                                // Only printed records are counted, so the progress ratio follows
                                // records that went out rather than records that were read.
                                rowCounter++;
                            }
                        }
                        while (rows.MoveNext());
                    }
                }

                if (clean)
                    DisposableTable.TryDispose(ref dt);

                // final 100%
                if (NotifyProgress != null)
                {
                    NotifyProgressEventArgs e = new NotifyProgressEventArgs(ref useprintername, 100, NotifyProgressEventType.PrintProgress);
                    OnNotifyProgress(e);
                }

                Core.LlPrintEnd(0);

                // preview output
                if (String.IsNullOrEmpty(sPreviewFile))
                    sPreviewFile = System.IO.Path.ChangeExtension(projectFile, ".ll");

                // A temporary path moves the preview file into that folder and keeps only its file
                // name.
                if (!String.IsNullOrEmpty(tempPath))
                {
                    string filename = System.IO.Path.GetFileName(sPreviewFile);
                    sPreviewFile = System.IO.Path.Combine(tempPath, filename);
                }

                if (bPreview)
                {
                    // The preview file is shown and then deleted, so it exists only while it is
                    // displayed.
                    Core.LlPreviewDisplay(sPreviewFile, tempPath, Core.GetActiveWindow());
                    Core.LlPreviewDeleteFiles(sPreviewFile, tempPath);
                }

                // Reset preview control to initial state
                if (printMode == LlPrintMode.PreviewControl)
                {
                    if (!IncrementalPreview)
                        IncrementalPreview = incrementalPreservedSetting;
                }
            }
            finally
            {
                // A table obtained through DataMember is disposed here even when an exception
                // leaves the method.
                if (clean)
                    DisposableTable.TryDispose(ref dt);
            }
        }

        /// <summary>
        /// The DesignLabelFromRelationalDataSource method defines a project using an explicit List
        /// object as the source of the data. Barcode, picture, and data-bound form fields are
        /// included. Thus, the designer is not displayed before printing starts, so you must specify the
        /// project name with ProjFile. If ShowFileSelect is true and ProjFile is a nonempty string, the
        /// file name dialog is shown with the file name being initialized to be ProjFile. You can use
        /// ShowFileSelect to select the project file to use for printing.
        /// </summary>
        protected virtual void DesignLabelFromRelationalDataSource(IDataProvider dataSource, string designerTitle, LlProject projectType, string projectFile, bool showFileSelect)
        {
            // Designing needs a desktop window, so web applications are refused before any data
            // work is done.
            if (IsRunningInWebApp())
            {
                throw new LL_NoWebDesigner_Exception("The Designer is not available in web applications. Make sure to deploy predefined projects or a Winforms application for design.");
            }

            if (dataSource != null)
            {
                if (dataSource.Tables.Count <= 0)
                    throw new LL_NoData_Exception(Core.LoadString(33527));
            }
            else
                throw new ListLabelException("The passed object could not be converted into a data provider supported by List & Label, please check the object passed as datasource.");

            AddNativeAggregateFunction(dataSource);

            // DefineDatastructure can take over the declaration of the structure. When it sets
            // Handled, the relations and sample record below are skipped.
            DefineDatastructureEventArgs e = new DefineDatastructureEventArgs(this.Core, dataSource, true);
            if (DefineDatastructure != null)
                DefineDatastructure(this, e);

            // Tables and relations of this provider are stored for the later table and relation
            // definition.
            _relationsOfCurrentProvider = dataSource.Relations;
            _tablesOfCurrentProvider = dataSource.Tables;

            string tempProjFile = projectFile ?? String.Empty;

            if (!WebDesignerMode)
            {
                // The file dialog may replace tempProjFile. The layout is then opened under the
                // chosen name, which SaveFilename gets as well.
                if (showFileSelect)
                    Core.LlSelectFileDlgTitleEx(Core.GetActiveWindow(), designerTitle, projectType, ref tempProjFile);

                if (SaveFilename != null)
                    OnSaveFilename(new SaveFilenameEventArgs(tempProjFile, false));
            }

            DisposableTable dt;
            bool clean = false;
            if (string.IsNullOrEmpty(DataMember))
                dt = DisposableTable.GetDisposableTable(_tablesOfCurrentProvider[0]);
            else
            {
                dt = DisposableTable.GetDisposableTable(dataSource.GetTable(DataMember));
                clean = true;
            }

            try
            {
                if (dt == null)
                    throw new LL_BadDatabaseStructure_Exception("DataMember table not found in datasource or no table exists at all.");

                if (DrilldownAvailable)
                    InitDrillDown();

                InitReportParameterPrinting();

                CleanUpDataStructure();

                // Table adapters are filled before the table is added, so the sample record holds
                // their data.
                FillTableAdapters();

                LlTableOptions opts = GetOptionsForTable(dt.Table);
                Core.LlDbAddTable(dt.TableName, opts);
                // The table name is recorded so that delayed relations are defined only between
                // tables that were passed.
                Core.PassedTables.Add(dt.TableName);
                DefineSortOrders(dt.Table);

                if (!e.Handled)
                {
                    // In DelayLoad mode related tables are collected first. Each relation is
                    // defined only when both of its tables were passed, so no relation points to a
                    // missing table.
                    if (this.DataBindingMode == DataBindingMode.DelayLoad)
                    {
                        Core.DelayedRelations.Clear();
                        Core.RootTables.Clear();

                        DefineRelatedTables(dataSource, dt.TableName);

                        foreach (ITableRelation relation in Core.DelayedRelations)
                        {
                            if (Core.PassedTables.Contains(relation.ParentTableName) && Core.PassedTables.Contains(relation.ChildTableName))
                                DefineRelationIfNotExisting(relation);
                        }
                    }

                    // define one record only
                    bool rowDefined = false;
                    foreach (var row in dt.Rows)
                    {
                        using (DisposableTableRow disposableRow = new DisposableTableRow(row))
                        {
                            DefineData(dataSource, disposableRow, -1);
                        }
                        rowDefined = true;
                        break;
                    }

                    // If there are no rows in the passed data table fall back to schema row
                    if (!rowDefined)
                    {
                        try
                        {
                            DefineData(dataSource, dt.SchemaRow, -1);
                        }
                        catch (NotImplementedException exc)
                        {
                            if (clean)
                                DisposableTable.TryDispose(ref dt);

                            throw new LL_NoData_Exception("No data found and SchemaRow not supported by DataSource", exc);
                        }
                    }
                }
            }
            finally
            {
                if (clean)
                    DisposableTable.TryDispose(ref dt);
            }

            OnAutoDefineNewPage(new AutoDefineNewPageEventArgs(true));

            // Bit 0x8000 is cleared from the project type before it is passed to the designer.
            projectType &= ~LlProject.FileAlsoNew;

            object oldpreview = null;
            // The designer preview is redirected to the built-in preview control, and designer
            // print jobs are handled by AutoDesignerPrintJobHandler for the time the designer is
            // open.
            if (AutoDesignerPreview)
            {
                oldpreview = PreviewControl;
                PreviewControl = "LLDesignerPreview";
                Core.LlSetOption(LlOption.DesignerPreviewParameter, 1);
                Core.LlSetOption(LlOption.DesignerExportParameter, 1);
                Core.LlSetOption(LlOption.DesignerPrintSingleThreaded, 1);

                DesignerPrintJob += new DesignerPrintJobHandler(AutoDesignerPrintJobHandler);
            }

            try
            {
                Core.LlDefineLayout(Core.GetActiveWindow(), designerTitle, projectType, tempProjFile);
            }
            finally
            {
                // For an in-place designer the handler and the preview control stay set after the
                // call returns. Only a modal designer has them restored here.
                if (AutoDesignerPreview && InplaceDesignerHandle == IntPtr.Zero)
                {
                    PreviewControl = oldpreview;

                    DesignerPrintJob -= new DesignerPrintJobHandler(AutoDesignerPrintJobHandler);
                }
            }
        }

        /// <summary>
        /// Each adapter's Fill is given the DataSource property whose name is the adapter type name
        /// with "TableAdapter" removed. Example: OrdersTableAdapter fills DataSource.Orders.
        /// </summary>
        private void FillTableAdapters()
        {
            // Having no table adapters is allowed and does nothing.
            if (TableAdapters == null)
                return;

            foreach (var item in TableAdapters)
            {
                var fillMethod = item.GetType().GetMethod("Fill");
                string dataTableName = item.GetType().Name.Replace("TableAdapter", "");
                fillMethod.Invoke(item, new object[] { DataSource.GetType().GetProperty(dataTableName).GetValue(DataSource, null) });
            }
        }

        /// <summary>
        /// The PrintWithRelationalDataSourceComponent method prints using an explicit database connection
        /// as the source of the data.  Barcode, picture, and data-bound form fields are included.
        /// Thus, the designer is not displayed before printing starts, so you must specify the project name
        /// with ProjFile. If ShowFileSelect is true and ProjFile is a nonempty string, the file name dialog is shown
        /// with the file name being initialized to be ProjFile. You can use ShowFileSelect to select the project file to use for printing.
        /// </summary>
        protected virtual void PrintReportFromRelationalDataSourceNewMode(IDataProvider dataSource, string projectFile, bool showFileSelect,
            LlPrintMode printMode, LlBoxType boxType, string dialogTitle, bool showPrintOptions, string tempPath)
        {
            // check dataSource
            if (dataSource != null)
            {
                if (dataSource.Tables.Count <= 0)
                    throw new LL_NoData_Exception(Core.LoadString(33527));
            }
            else
                throw new ListLabelException("The passed object could not be converted into a data provider supported by List & Label, please check the object passed as datasource.");

            if (Core.Options != null)
            {
                projectFile = Core.Options.ProjectFile;
                showFileSelect = Core.Options.ShowFileSelect;
                showPrintOptions = Core.Options.ShowPrintOptions;
                printMode = Core.Options.Destination;
                boxType = Core.Options.BoxType;
            }

            // predefined projects or file select
            bool bPreview = printMode == LlPrintMode.Preview;

            // Save original value of the property since it can get changed if printing to preview control via code
            bool incrementalPreservedSetting = IncrementalPreview;

            // define data structure for project
            if (Core.Options is DrilldownPrintJobOptions)
                dataSource = (Core.Options as DrilldownPrintJobOptions).DataSource;
            else
                InitDrillDown();

            InitReportParameterPrinting();
            InitPrintingFromRelationalDataSource(dataSource, projectFile, showFileSelect, printMode, dialogTitle, tempPath, LlProject.List);
            projectFile = Core.FileNamePendingPrint;

            // The whole relational structure is passed here, not just one sample record. Printing
            // is driven by the project's tables inside LlPrint.
            PassDataStructureFromRelationalDataSource(dataSource, false);

            // Percentage meters need a record count from the first table. Without one, meter boxes
            // are replaced by a marquee.
            bool canSupportCounting = _tablesOfCurrentProvider.Count > 0 && _tablesOfCurrentProvider[0].SupportsCount;
            if (!canSupportCounting)
            {
                if (boxType == LlBoxType.NormalMeter || boxType == LlBoxType.BridgeMeter || boxType == LlBoxType.StandardAbort)
                    boxType = LlBoxType.Marquee;
            }

            LlBoxType finalBoxType = boxType;
            if (IsRunningInWebApp())
                finalBoxType = LlBoxType.None;

            Core.LlPrintWithBoxStart(LlProject.List, Core.FileNamePendingPrint, printMode, finalBoxType, Core.GetActiveWindow(), dialogTitle);
            OnDefinePrintOptions(EventArgs.Empty);

            // set target path for preview/hardcopy
            if (printMode == LlPrintMode.Export || printMode == LlPrintMode.Preview || printMode == LlPrintMode.PreviewControl)
                SetExportOptions(printMode);

            string sPreviewFile = Core.LlGetOptionString(LlOptionString.PreviewFileName);
            string exportFormat = null;
            bool suppressDialog = false;
            if (Core.Options is DesignerPrintJobOptions)
            {
                var designerJobOptions = Core.Options as DesignerPrintJobOptions;
                exportFormat = designerJobOptions.FixedExportFormat;
                suppressDialog = designerJobOptions.SuppressDialog;
            }
            else if (Core.Options is TriggeredPrintJobOptions)
            {
                var cfg = Core.Options as TriggeredPrintJobOptions;
                exportFormat = cfg.ExportFormat;
                suppressDialog = true;

                Core.LlXSetParameter(LlExtensionType.Export, exportFormat, "Export.Path", cfg.ExportPath);
                Core.LlXSetParameter(LlExtensionType.Export, exportFormat, "Export.File", cfg.ExportFile);

                if (!String.IsNullOrEmpty(cfg.ShowResult))
                    Core.LlXSetParameter(LlExtensionType.Export, exportFormat, "Export.ShowResult", cfg.ShowResult);

                Core.LlXSetParameter(LlExtensionType.Export, exportFormat, "Export.Quiet", "1");
                Core.LlSetOption(LlOption.PreviewHideSuccessMessage, 1);
            }

            if (!String.IsNullOrEmpty(exportFormat))
                Core.LlPrintSetOptionString(LlPrintOptionString.Export, exportFormat);

            if (!suppressDialog)
            {
                if (showPrintOptions && !IsRunningInWebApp())
                {
                    // The dialog offers only printer copies, so the engine never repeats the list
                    // itself.
                    Core.LlPrintSetOption(LlPrintOption.Dialog_OnlyPrinterCopies, 1);

                    Core.LlPrintOptionsDialog(Core.GetActiveWindow(), dialogTitle); // change printer and set to preview if desired
                    if (printMode != LlPrintMode.PreviewControl)
                        bPreview = Core.LlPrintGetOption(LlPrintOption.Dialog_Destination) == (int)LlPrintDialogDestination.Preview;
                }
            }

            // start box printout
            string printerName = "";
            string printerPort = "";
            Core.LlPrintGetPrinterInfo(ref printerName, ref printerPort);
            string useprintername;
            if (String.IsNullOrEmpty(dialogTitle))
                useprintername = printerName;
            else
                useprintername = dialogTitle;

            if (canSupportCounting)
            {
                if (NotifyProgress != null)
                {
                    NotifyProgressEventArgs e = new NotifyProgressEventArgs(ref useprintername, 0, NotifyProgressEventType.PrintProgress);
                    OnNotifyProgress(e);
                }
            }

            Core.LlPrintSetBoxText(useprintername, 0);

            OnAutoDefineNewPage(new AutoDefineNewPageEventArgs(false));
            try
            {
                // LlPrint returns false for each new page. Page variables are defined again until
                // the print finishes or the page index passes the last page.
                while (!Core.LlPrint() && Core.LlPrintGetOption(LlPrintOption.PageIndex) <= Core.LlPrintGetOption(LlPrintOption.LastPage))
                    OnAutoDefineNewPage(new AutoDefineNewPageEventArgs(false));
            }
            catch (LL_CannotCreateTempFile_Exception)
            {
                throw new LL_CannotCreateTempFile_Exception("No sufficient rights to create a file. When printing to export, make sure you have assigned sufficient rights to Export.Path and Export.File");
            }

            if (canSupportCounting)
            {
                if (NotifyProgress != null)
                {
                    NotifyProgressEventArgs e = new NotifyProgressEventArgs(ref useprintername, 100, NotifyProgressEventType.PrintProgress);
                    OnNotifyProgress(e);
                }
            }

            Core.LlPrintEnd(0);       // final 100%

            // perview output
            if (String.IsNullOrEmpty(sPreviewFile))
                sPreviewFile = System.IO.Path.ChangeExtension(projectFile, ".ll");

            if (!String.IsNullOrEmpty(tempPath))
            {
                string filename = System.IO.Path.GetFileName(sPreviewFile);
                sPreviewFile = System.IO.Path.Combine(tempPath, filename);
            }

            if (bPreview)
            {
                // Unlike the label path, the preview here is shown and deleted with an empty temp
                // path, even when tempPath moved the file name above.
                Core.LlPreviewDisplay(sPreviewFile, String.Empty, Core.GetActiveWindow());
                Core.LlPreviewDeleteFiles(sPreviewFile, String.Empty);
            }

            // Reset preview control to initial state
            if (printMode == LlPrintMode.PreviewControl)
            {
                if (!IncrementalPreview)
                    IncrementalPreview = incrementalPreservedSetting;
            }
        }
    }
}
