using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using evrilix.ListLabel24.DataProviders;
using evrilix.ListLabel24.DesignerExtensions;
using static evrilix.ListLabel24.LoggingHelper;

namespace evrilix.ListLabel24
{
    public partial class ListLabel : Component, IDesignerFunctionEnumeration, IDesignerObjectEnumeration
    {
        /// <summary>This event is called whenever the progress information is updated in databound mode.</summary>
        [LlCategory("Print"),
        Description("This event is called whenever the progress information is updated in databound mode.")]
        public event NotifyProgressHandler NotifyProgress;

        /// <summary>This event is called whenever a project is loaded in the Designer.</summary>
        [LlCategory("Designer"),
        Description("This event is called whenever a project is loaded in the Designer.")]
        public event ProjectLoadedHandler ProjectLoaded;

        /// <summary>This event is used to provide printing events for the Designer.</summary>
        [LlCategory("Designer"),
        Description("This event is used to provide printing events for the Designer.")]
        public event DesignerPrintJobHandler DesignerPrintJob;

        /// <summary>This event is triggered whenever an inplace Designer window is closed and can be used for cleanup.</summary>
        [LlCategory("Designer"),
        Description("This event is triggered whenever an inplace Designer window is closed and can be used for cleanup.")]
        internal event EventHandler<EventArgs> InplaceDesignerClosed;

        /// <summary>This event is triggered after printing has finished or was aborted.</summary>
        [LlCategory("Designer"),
        Description("This event is triggered after printing has finished or was aborted.")]
        public event EventHandler<EventArgs> PrintingFinished;

        /// <summary>This event is triggered after all report parameters have been prepared. The available choices may be retrieved, and the parameter values may be changed in this event by using the DOM. Be sure to set ReportParametersCollectedEventArgs.ReturnType to CheckConsistency if the parameters were changes during the event.</summary>
        [LlCategory("Print"),
        Description("This event is triggered after all report parameters have been prepared. The available choices may be retrieved, and the parameter values may be changed in this event by using the DOM. Be sure to set ReportParametersCollectedEventArgs.ReturnType to CheckConsistency if the parameters were changes during the event.")]
        public event EventHandler<ReportParametersCollectedEventArgs> ReportParametersCollected;

        /// <summary>This event is triggered after all report parameters have been collected and the user has confirmed the selected values.</summary>
        [LlCategory("Print"),
        Description("This event is triggered after all report parameters have been collected and the user has confirmed the selected values.")]
        public event EventHandler<ReportParametersCollectedEventArgs> ReportParametersCollectionFinished;

        /// <summary>This event is triggered after a page is exported.</summary>
        [LlCategory("Print"),
        Description("This event is triggered after a page is exported.")]
        public event EventHandler<PageExportedEventArgs> PageExported;

        /// <summary>This event is triggered after the page is printed and saved to disc.</summary>
        [LlCategory("Print"),
        Description("This event is triggered after the page is printed and saved to disc.")]
        [Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never)]
        public event EventHandler<PageExportFinishedEventArgs> PageExportFinished;

        /// <summary>This event is triggered when hovering or clicking on a link in the preview.</summary>
        [LlCategory("Print"),
        Description("This event is triggered when hovering or clicking on a link in the preview.")]
        public event EventHandler<HyperLinkClickedEventArgs> HandleHyperlinkAction;

        /// <summary>
        /// This event is triggered when some report state needs to be saved.
        /// </summary>
        [LlCategory("Print"),
        Description("This event is triggered when some report state needs to be saved.")]
        public event EventHandler<ReportStateItemEventArgs> SaveReportStateItem;

        /// <summary>
        /// This event is triggered when some report state needs to be restored.
        /// </summary>
        [LlCategory("Print"),
        Description("This event is triggered when some report state needs to be restored.")]
        public event EventHandler<ReportStateItemEventArgs> RestoreReportStateItem;

        /// <summary>This event is triggered to prevent that a LL Function is called from another thread than it was created from.</summary>
        /// <remarks>Only used internally. Not relevant to programmers.</remarks>
        [LlCategory("Designer"),
        Description("This event is triggered to prevent that a LL Function is called from another thread than it was created from."),
        Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never)]
        public event EventHandler<TriggeredJobInUIThreadEventArgs> TriggeredJobInUIThread;

        /// <summary>This event is called when the designer needs a value from variable which has been registered with LL_DELAYEDVALUE.</summary>
        [LlCategory("Designer"),
        Description("This event is called when the designer needs a value from variable which has been registered with LL_DELAYEDVALUE."),
        Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never)]
        public event EventHandler<DelayedValueEventArgs> DelayedValue;

        /// <summary>This event is called when the viewer control is printing from the dialog.</summary>
        [LlCategory("Print"),
        Description("This event is called when the viewer control is printing from the dialog.")]
        public event EventHandler<ViewerPrintEventArgs> ViewerPrint;

        /// <summary>This event is called when the designer window is created.</summary>
        [LlCategory("Designer"),
        Description("This event is called when the designer window is created.")]
        public event EventHandler<NotifyFrameHandleEventArgs> NotifyFrameHandle;

        /// <summary>This event is triggered when the definition of the currently used datastructure is required.</summary>
        [Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never)]
        public event EventHandler<DefineDatastructureEventArgs> DefineDatastructure;

        /// <summary>This event is triggered before a project is loaded in the Designer and the user may decide not to show the project. </summary>
        [Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never)]
        public event EventHandler<QueryObjectLoadAllowedEventArgs> QueryObjectLoadAllowed;

        /// <summary>This event is triggered when LL requests to query the name of a file with a certain purpose.</summary>
        [Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never)]
        public event EventHandler<QueryFileNameReplacementEventArgs> QueryFileNameReplacement;

        /// <summary>This event is triggered before a project is imported.</summary>
        [Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never)]
        public event EventHandler<BeforeProjectImportEventArgs> BeforeProjectImport;

        /// <summary>
        /// This event is triggered when certain actions (like print, export, fax, mail) have been executed in the preview window.
        /// </summary>
        [Description("This event is called when certain actions (print, export, fax, mail) have been executed in the preview window.")]
        public event EventHandler<ViewerActionResultEventArgs> ViewerActionResult;

        /// <summary>
        /// Lock object guarding state shared between threads.
        /// </summary>
        private object _lockObject = new object();
        internal Dictionary<string,string> _originalRelationQualifiersDictionary = new();

        internal Hashtable _userObjects = new Hashtable();
        internal Hashtable _userObjectsDialogs = new Hashtable();

        private string _licensingInfo = string.Empty;
        private string _projectPassword = string.Empty;
        private LlLanguage _language = LlLanguage.Default;
        private int _maxRTFVersion = 1025;
        private LlDialogBitmapButton _dialogButtons = LlDialogBitmapButton.Without_Bitmaps;
        private LlDialogMode _dialogMode = LlDialogMode.Office2003;

        /// <summary>
        /// One core per thread id. Access goes through _lockForCoreList.
        /// </summary>
        Dictionary<int,LlCore> _corePerThread = new Dictionary<int,LlCore>();
        private object _lockForCoreList = new object();

        private IntPtr _registeredDebugSinkHandle = IntPtr.Zero;
        private List<string> _filesToDelete = new List<string>();
        private IntPtr _currentInterface = IntPtr.Zero;
        private List<IDisposable> _childList = new List<IDisposable>();
        private Dictionary<string, ITable> _tableCacheForTranslateFilterSyntax = new Dictionary<string, ITable>();
        private IntPtr _varHelpText = IntPtr.Zero;

        /// <summary>
        /// Mapping of triggered print job handles to meta information.
        /// </summary>
        internal Dictionary<string, TriggeredPrintJobInfo> TriggeredPrintJobInfos = new Dictionary<string, TriggeredPrintJobInfo>();
        /// <summary>
        /// Stack containing ids of print jobs that have run in single-threaded mode (via LlCore).
        /// </summary>
        internal Stack<int> RunningPrintJobsInSingleThreadedMode = new Stack<int>();

        /// <summary>
        /// Provides a generic maximum record count for databound list jobs.
        /// </summary>
        [Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never)]
        public int GenericMaximumRecordCount { get; set; } = -1;

        private string m_DataMember = String.Empty;
        private string m_AutoProjectFile = String.Empty;
        private LlPrintMode m_AutoDestination = LlPrintMode.Export;
        private string m_AutoDialogTitle = String.Empty;
        private string m_sLastProjectFile = String.Empty;
        private LlBoxType m_AutoBoxType = LlBoxType.StandardAbort;
        private LlAutoMasterMode m_AutoMasterMode = LlAutoMasterMode.AsFields;
        private LlProject m_AutoProjectType = LlProject.List;
        private bool m_AutoFileAlsoNew = true;
        private bool m_AutoShowPrintOptions = true;
        private bool m_AutoShowSelectFile = true;

        private bool autoDesignerPreview = true;

        /// <summary>
        /// The cache stores a nullable value, so a lookup that found no native aggregate function
        /// is also remembered as null.
        /// </summary>
        private Dictionary<string, NativeAggregateFunction?> _nativeAggregateFunctionCache = new Dictionary<string, NativeAggregateFunction?>();
        private string lastId = "1";

        /// <summary>
        /// Initializes a new instance of the <see cref="ListLabel"/> class.
        /// </summary>
        /// <param name="container">The IContainer for registering the component.</param>
        public ListLabel(IContainer container)
        {
            Init(_language, null, true, null, null);
            container.Add(this);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ListLabel"/> class.
        /// </summary>
        public ListLabel()
        {
            Init(_language, null, true, null, null);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ListLabel"/> class with specific logging functions.
        /// </summary>
        /// <remarks>You may configure custom delegates to receive error messages through the <paramref name="logger"/>.</remarks>
        /// <param name="logger">The debug sink to attach to the ListLabel.</param>
        public ListLabel(ILlLogger logger)
        {
            Init(_language, null, true, null, logger);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ListLabel"/> class with specific logging functions.
        /// </summary>
        /// <remarks>You may configure custom delegates to receive error messages through the <paramref name="logger"/>.</remarks>
        /// <param name="language">The language of project to open.</param>
        /// <param name="logger">The debug sink to attach to the ListLabel.</param>
        public ListLabel(LlLanguage language, ILlLogger logger)
        {
            Init(language, null, true, null, logger);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ListLabel"/> class with an optional language configuration.
        /// </summary>
        /// <param name="language">The language of project to open.</param>
        public ListLabel(LlLanguage language)
        {
            Init(language, null, true, null, null);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ListLabel"/> class with an optional language configuration, and callback configuration.
        /// </summary>
        /// <param name="language">The language to use with the library.</param>
        /// <param name="enableCallbacks">Flag indicating whether <see cref="ListLabel"/> should use callbacks.</param>
        public ListLabel(LlLanguage language, bool enableCallbacks)
        {
            Init(language, null, enableCallbacks, null, null);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ListLabel"/> class with an optional language configuration, callback configuration, and an initial debug configuration.
        /// </summary>
        /// <param name="language">The language to use with the library.</param>
        /// <param name="enableCallbacks">Flag indicating whether <see cref="ListLabel"/> should use callbacks.</param>
        /// <param name="debugLogFilePath">Path to log file to use instead of an event.</param>
        public ListLabel(LlLanguage language, bool enableCallbacks, string debugLogFilePath)
        {
            Init(language, null, enableCallbacks, debugLogFilePath, null);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ListLabel"/> class with an optional language configuration.
        /// </summary>
        /// <param name="culture">The language culture to use for language.</param>
        public ListLabel(CultureInfo culture)
        {
            Init(LlLanguage.Default, culture, true, null, null);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ListLabel"/> class with an optional language configuration, and callback configuration.
        /// </summary>
        /// <param name="culture">The language culture to use for language.</param>
        /// <param name="enableCallbacks">Flag indicating whether <see cref="ListLabel"/> should use callbacks.</param>
        public ListLabel(CultureInfo culture, bool enableCallbacks)
        {
            Init(LlLanguage.Default, culture, enableCallbacks, null, null);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ListLabel"/> class with an optional language configuration, callback configuration, and an initial debug configuration.
        /// </summary>
        /// <param name="culture">The language culture to use for language.</param>
        /// <param name="enableCallbacks">Flag indicating whether <see cref="ListLabel"/> should use callbacks.</param>
        /// <param name="debugLogFilePath">Path to log file to use instead of an event.</param>
        public ListLabel(CultureInfo culture, bool enableCallbacks, string debugLogFilePath)
        {
            Init(LlLanguage.Default, culture, enableCallbacks, debugLogFilePath, null);
        }

        /// <summary>
        /// An internal constructor. Do not use this constructor!
        /// </summary>
        /// <remarks>For internal use only.</remarks>
        /// <param name="jobHandle">See low-level internal stable API.</param>
        [Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never)]
        public ListLabel(int jobHandle)
        {
            // This constructor wraps an existing job handle and skips Init. No worker, export
            // options, dictionary, callbacks or default options are set up for this instance.
            _logger = new LlCoreDebugSink2LoggerAdapter(this);
            Logger.Info(LogCategory.Net, "> ListLabel({0})", jobHandle);
            _core = new LlCore(this, jobHandle);
            _creatingThreadId = GetCurrentThreadId();
            _designerFunctions = new DesignerFunctionCollection();
            _designerObjects = new DesignerObjectCollection();
            _designerActions = new DesignerActionCollection();
            Logger.Info(LogCategory.Net, "< ListLabel() -> Job {0}", jobHandle);

            Logger.Info(LogCategory.Net, "Assembly Version: {0}", this.GetType().GetTypeInfo().Assembly.GetName().Version);
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <param name="culture">The culture.</param>
        /// <param name="enableCallbacks">if set to <c>true</c> [enable callbacks].</param>
        /// <param name="debugLogFilePath">The debug log file path.</param>
        /// <param name="logger">The logger.</param>
        protected void Init(LlLanguage language, CultureInfo? culture, bool enableCallbacks, string? debugLogFilePath, ILlLogger? logger)
        {
            // The caller's logger is attached as the debug sink before the job is opened, so the
            // engine's messages during opening already reach it.
            if(logger != null)
            {
                this._registeredDebugSinkHandle = LlCore.SetDebugSinkForCurrentThreadFromLogger(logger);
                _logger = logger;
            }
            _creatingThreadId = GetCurrentThreadId();
            _worker = new ListLabelPrintWorker(this);
            _exportOptions = new ListLabelExportOptions(this);

            // A core may already have been created by a derived class before Init runs, and in
            // that case it is reused.
            if(Core == null) _core = new LlCore(this);
            if(_logger == null)
                _logger = new LlCoreDebugSink2LoggerAdapter(this);
            Logger.Info(LogCategory.Net, "> ListLabel()");

            Dictionary = new ListLabelDictionary(this);
            this._projectParameters = new ProjectParameters(Core);
            this._fileExtensions = new FileExtensions(Core);

            _debug = LlDebug.Disabled;

            if(debugLogFilePath != null)
            {
                Core.LlSetOptionString(LlOptionString.LogFilePath, debugLogFilePath);
                Debug = LlDebug.Enabled | LlDebug.LogToFile;
            }

            if(culture != null)
            {
                // A culture opens the job by its LCID and ignores the language argument. The job
                // is opened first, and the LCID option is set afterwards.
                Core.LlJobOpenLCID(culture.LCID);

                try
                {
                    Core.LlSetOption(LlOption.LCID, culture.LCID);
                }
                catch(LL_Parameter_Exception ex)
                {
                    // A neutral culture has an LCID the engine rejects as an option. The parameter
                    // error is wrapped with a message that names the culture.
                    throw new ListLabelException(String.Format("Error setting the LCID '{0}' from language '{1}' for the job. Make sure to pass an actual language (ex. 'en-US'), not just a neutral culture (ex. 'en').", culture.LCID, culture.Name), ex);
                }
            }
            else
            {
                Core.LlJobOpen((int)language);
                // The language actually chosen by the engine is read back, so Default is replaced
                // by the concrete value.
                _language = (LlLanguage)Core.Language;
            }

            // The binding mode and dialog look are applied before the remaining options, once the
            // job is open, because both write options on the open job.
            DataBindingMode = DataBindingMode.DelayLoad;
            UpdateDlgboxMode();

            EnableCallbacks = enableCallbacks;
            if(EnableCallbacks)
            {
                // The delegate is also kept in a field, so the garbage collector cannot collect it
                // while native code still calls it.
                _callbackHandler = new LlCallbackHandler(GeneralLlCallback); //core stores the hard reference to this
                Core.LlSetNotificationCallback(_callbackHandler);
                Core.LlSetOption(LlOption.CallbackMask, 0x7EFFFFFF);
            }


            // The designer collections are created here, before any registration can happen.
            // UpdateLLXBase and Dispose read their counts.
            _designerFunctions = new DesignerFunctionCollection();
            _designerObjects = new DesignerObjectCollection();
            _designerActions = new DesignerActionCollection();

            ProjectPassword = String.Empty;
            HelpAvailable = true;
            AutoMultipage = true;
            SpaceOptimization = true;
            VarsCaseSensitive = false;
            XlatVarNames = true;
            CreateInfo = true;
            AddVarsToFields = false;
            ConvertCRLF = true;
            DelayTableHeader = true;
            EMFResolution = 0;
            NewExpressions = LlNewExpressions.Formula;
            NoNoTableCheck = true;
            NoParameterCheck = false;
            SortVariables = true;
            StorageSystem = LlStorageSystem.SingleFile;
            SupportPageBreak = true;
            TableColoring = LlTableColoring.ListLabel;
            UseBarcodeSizes = false;
            UseHostprinter = false;
            InterCharSpacing = false;
            IncludeFontDescent = true;
            UseChartFields = false;
            CheckUsedIdentifiers = true;
            Dialog3DText = LlDialog3DText.Texts_2D;
            CompressStorage = false;
            PreviewZoom = 100;
            TabStops = LlTabStop.Delete;
            DialogButtons = LlDialogBitmapButton.Without_Bitmaps;
            DialogFrame = LlDialogFrame.Standard;
            DialogMode = LlDialogMode.Office2003;
            NoPrintJobSupervision = false;
            IncrementalPreview = true;
            _maxRTFVersion = MaxRTFVersion;
            UseHardwareCopiesForLabels = false;
            InplaceDesignerHandle = IntPtr.Zero;
            MaximumDataDefinitionRecursionDepth = 2;
            DrilldownAvailable = true;
            WebDesignerMode = false;

            MaximumIdleIterationsPerObject = 0;

            Logger.Info(LogCategory.Net, "< ListLabel() -> Job {0}", this.Core.Handle);

            Logger.Info(LogCategory.Net, "Assembly Version: {0}", this.GetType().GetTypeInfo().Assembly.GetName().Version);
        }

        /// <summary>
        /// Sets a dictionary for localization of the UI.
        /// </summary>
        /// <param name="dictionary"></param>
        [Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never)]
        public void SetCustomDictionary(IQueryableLocalizationDictionary dictionary)
        {
            Dictionary = dictionary;
        }

        /// <summary>
        /// Disposes resources used by this instance of <see cref="ListLabel"/>.
        /// </summary>
        /// <param name="disposing">Flag indicating whether <see cref="Component.Dispose()"/> has been called.</param>
        protected override void Dispose(bool disposing)
        {
            if(!_disposed)
            {
                if(disposing)
                {
                    // We came here from IDisposable.Dispose() which is called by the application, therefore we receive
                    // a disposing == true request here to dispose all unmanaged resources - and all references to other
                    // managed objects where we might be part of their "Child" collecction.
                    // Don't do anything with finaliztion here.
                    Logger.Info(LogCategory.Net, @"ListLabel.Dispose() Job {0}", this.Core.Handle);
                    Logger.Debug(LogCategory.Net, "ListLabel.Dispose(): Disposing managed resources");

                    // Child objects are disposed before the core closes the job, because they may
                    // still refer to it.
                    foreach(IDisposable d in _childList)
                    {
                        d.Dispose();
                    }

                    Logger.Debug(LogCategory.Net, "ListLabel.Dispose(): Disposing core object and closing job");
                    if(_core != null)
                    {
                        // After the core is gone, a logger adapter built on it can no longer be
                        // used, so only that kind of logger is dropped. A logger supplied by the
                        // caller is kept.
                        _core.Dispose(); //calls LlJobClose()
                        if(_logger != null && _logger is LlCoreDebugSink2LoggerAdapter)
                            _logger = null;
                    }

                    // Temporary files are deleted on a best-effort basis: a file in use or without
                    // access rights stays.
                    foreach(string fileName in _filesToDelete)
                    {
                        try
                        {
                            File.Delete(fileName);
                        }
                        catch(Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                        {
                            // ignore
                        }
                    }

                    if(_worker != null)
                    {
                        // The worker waits for a running print to end before it is disposed.
                        _worker.WaitForPrintFinished();
                        _worker.Dispose();
                    }

                    if(_varHelpText != IntPtr.Zero)
                        Marshal.FreeCoTaskMem(_varHelpText);

                    if(_registeredDebugSinkHandle != IntPtr.Zero)
                    {
                        // The debug sink is removed for the thread that calls Dispose, so Dispose
                        // is expected to run on the thread that registered it in Init.
                        LlCore.LlRemoveDebugSinkForCurrentThread(_registeredDebugSinkHandle);
                        _registeredDebugSinkHandle = IntPtr.Zero;
                    }

                    if(_tableCacheForTranslateFilterSyntax != null)
                    {
                        foreach(ITable table in _tableCacheForTranslateFilterSyntax.Values)
                        {
                            if(table is IDisposable)
                                (table as IDisposable).Dispose();
                        }
                    }
                    _tablesOfCurrentProvider = null;


                    if(_designerFunctions.Count > 0)
                        foreach(IDesignerFunction designerFunction in _designerFunctions)
                            (designerFunction as DesignerFunction).CleanUp();

                    Logger.Info(LogCategory.Net, "ListLabel.Dispose(): Done");
                }

                // _disposed is set even when disposing is false, so a later Dispose(true) skips
                // all managed cleanup.
                _disposed = true;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reference counts the LLX interface usage by the job.
        /// </summary>
        /// <param name="setDataProvider">Flag indicating whether the data source should be set as well.</param>
        /// <remarks>If a common LLX function has been used by a design time report, the COM interface which ListLabel provides needs to be configured. Until that job handle or the ListLabel instance ends, the interface is required.</remarks>
        protected internal void UpdateLLXBase(bool setDataProvider)
        {
            // Reference counting applies only when this instance owns the job, so a job opened
            // from an external handle never gets the LLX interface registered here.
            if(Core.OwnsJob)
            {
                // the LLX interface is needed if designer functions or designer objects have been registered
                if(this._designerFunctions.Count > 0 || this._designerObjects.Count > 0)
                {
                    // Only the first user registers the COM interface with the engine. Later users
                    // only raise the count, and RemoveLLXBase clears the option again when the
                    // count returns to zero.
                    if(this._refCountLLXBase == 0)
                    {
                        Interlocked.Increment(ref _refCountLLXBase);
                        IntPtr ptr;
                        // GetIUnknownForObject adds a reference, which is given back right after
                        // the pointer has been handed to the engine. _currentInterface keeps the
                        // pointer only as a marker that the option is set and does not hold a
                        // reference of its own.
                        ptr = Marshal.GetIUnknownForObject(this);

                        Core.LlSetOption(LlOption.LLXInterface, ptr);
                        this._currentInterface = ptr;
                        Marshal.Release(ptr);
                    }
                    else
                    {
                        Interlocked.Increment(ref _refCountLLXBase);
                    }
                }
            }
            //for opaque data-source or other non-designer cases
            if(setDataProvider && DataBindingMode >= DataBindingMode.DelayLoad && this.GetDataProvider() != null)
            {
                // A new proxy is wrapped and handed over on every call that asks for the data
                // provider, and its IUnknown reference is released right after the option is set.
                IntPtr ptrDataProvider = Marshal.GetIUnknownForObject(new DataProviderInterfaceProxyRoot(this));
                this.Core.LlSetOption(253, ptrDataProvider); // data provider option
                Marshal.Release(ptrDataProvider);
            }
        }

        /// <summary>
        /// Releases the LLX interface usage by the job.
        /// </summary>
        /// <param name="removeDataProvider"></param>
        /// <remarks>The LLX interface remains available as long as a design time report uses at least one job using the defined <see cref="ListLabel"/> instance.</remarks>
        protected internal void RemoveLLXBase(bool removeDataProvider)
        {
            if(Core.OwnsJob)
            {
                // Reference counting - who uses the LLX interface
                if(this._currentInterface != IntPtr.Zero && Interlocked.Decrement(ref _refCountLLXBase) == 0)
                {
                    Core.LlSetOption(LlOption.LLXInterface, 0);
                    // The count is forced back to zero together with clearing the option and the
                    // marker, so the next UpdateLLXBase registers afresh.
                    _refCountLLXBase = 0;
                    this._currentInterface = IntPtr.Zero;
                }
                if(removeDataProvider)
                {
                    // The data provider option is left in place while printing and is cleared only
                    // when not printing.
                    if(!Core.IsPrinting) //else causes the ext. job to be aborted
                        Core.LlSetOption(253, 0); // data provider option
                }
            }
        }

        protected internal void CleanUpAfterPrint()
        {
            foreach(DesignerObject designerObject in DesignerObjects)
                designerObject.DisposeAllClonesForCurrentThread();
        }


        /// <summary>
        /// Adds to child list.
        /// </summary>
        /// <param name="child">The child.</param>
        internal void AddToChildList(IDisposable child)
        {
            _childList.Add(child);
        }


        /// <summary>
        /// Converts a date to a day number counted from 1899-12-30, including the fraction of the day.
        /// </summary>
        /// <param name="myDate">The date to convert.</param>
        /// <see cref="JulianToDate"/>
        protected static double DateToJulian(DateTime myDate)
        {
            // The reference day 1899-12-30 is day zero, so 1899-12-31 is 1.0 and 1900-01-01 is
            // 2.0. Times before midnight of that day give negative values.
            DateTime d1899 = new DateTime(1899, 12, 30, 0, 0, 0);
            DateTime actDate = new DateTime(myDate.Year, myDate.Month, myDate.Day, 0, 0, 0);
            TimeSpan ts = actDate - d1899;
            // The time of day is taken apart from the whole days so that it becomes the fraction.
            // For example, 1900-01-01 12:00 gives 2 days plus 43200 / 86400, which is 2.5.
            TimeSpan ts2 = myDate - actDate;
            return ts.TotalDays + (ts2.TotalSeconds) / 86400;
        }

        /// <summary>
        /// Converts a day number counted from 1899-12-30, including the fraction of the day, to a date.
        /// </summary>
        /// <param name="myDate">The day number.</param>
        /// <see cref="DateToJulian"/>
        protected static DateTime JulianToDate(double myDate)
        {
            return new DateTime(1899, 12, 30).AddDays(myDate);
        }


        /// <summary>
        /// Updates the Dlgbox mode.
        /// </summary>
        /// <remarks>For internal use.</remarks>
        protected void UpdateDlgboxMode()
        {
            int iUiStyle;
            int iDlgMode = 10;

            // Office2010 and Office2013 are sent as UI style 1 or 2, with the base dialog mode
            // kept at 10. Every other mode uses UI style 0 and passes its own enum value as the
            // dialog mode.
            switch(_dialogMode)
            {
                case LlDialogMode.Office2010:
                    iUiStyle = 1;
                    break;

                case LlDialogMode.Office2013:
                    iUiStyle = 2;
                    break;

                default:
                    iUiStyle = 0;
                    iDlgMode = (int)_dialogMode;
                    break;
            }

            // The frame, 3D-text and button settings are ORed in as bit flags on top of the base
            // mode. These enums therefore must not overlap the bits of the mode value.
            iDlgMode = iDlgMode | (int)this._dialogFrame | (int)this._dialog3DText | (int)this._dialogButtons;

            // The dialog box mode is set through a static call and is not tied to this job, while
            // the UI style is a per-job option on Core.
            LlCore.LlSetDlgboxMode(iDlgMode);
            Core.LlSetOption(LlOption.UIStyle, iUiStyle);
        }

        static int GetHIWORD(int Value)
        {
            // The shift runs before the mask, so sign bits carried in from a negative value are
            // cut off. For example, 0x12345678 gives 0x1234.
            return (Value >> 16) & 0xffff;
        }

        static int GetLOWORD(int Value)
        {
            // For example, 0x12345678 gives 0x5678.
            return Value & 0xffff;
        }


        internal static bool IsRunningInWebApp()
        {
            return false;
        }

        private static bool VerifyProjectType(LlProject projectFlag, LlProject projectFlagToCheck)
        {
            // Only the low four bits of the flag are compared, so any higher bits set on
            // projectFlag do not affect the match.
            return (projectFlag & LlProject.ListProjectTypeMask) == projectFlagToCheck;
        }

        private void PassReportParametersToDatasource(ReportParametersCollectedEventArgs eventData, ISupportsParameters datasource)
        {
            // A parameter with no selection is passed as null, a single selection as a scalar
            // value, and several selections as an object array in selection order.
            Dictionary<string, object?> parameters = new Dictionary<string, object?>(eventData.ReportParameters.Count);
            foreach(var parameter in eventData.ReportParameters)
            {
                object? value = null;
                if(parameter.Selection.Count == 1)
                {
                    value = LlCore.GetVariantFromProfContents(parameter.Selection[0]);
                }
                else if(parameter.Selection.Count > 1)
                {
                    object[] values = new object[parameter.Selection.Count];
                    for(int i = 0; i < values.Length; i++)
                        values[i] = LlCore.GetVariantFromProfContents(parameter.Selection[i]);
                    value = values;
                }

                // Each name loses its first character. An empty name makes Substring throw, and
                // two names equal after the cut make Dictionary.Add throw.
                parameters.Add(parameter.Name.Substring(1), value); // cut off the '&'
            }

            datasource.ParameterBinder.UpdateParameterValues(parameters);
        }

        /// <summary>
        /// Check whether the datasource has changed, and update the report parameters accordingly.
        /// </summary>
        internal void CheckForChangedDatasourceParameters()
        {
            // Nothing is refreshed until a designer project has finished loading, nor while a
            // print is running or no designer is open.
            if(!_hasCompletedDesignerProjectLoad)
                return;
            if(!Core.IsPrintingEx && OpenDesigners >= 1)
            {
                if(DataSource is ISupportsParameters datasource && datasource.IsParametrized)
                {
                    // This guard stops a re-entrant call from rebuilding the parameters while a
                    // refresh is already under way, for example when the DOM update triggers this
                    // check again.
                    if(_isInRefresh)
                        return;
                    try
                    {
                        _isInRefresh = true;
                        ReadOnlyCollection<DatasourceParameter> parameters = datasource.ParameterBinder.GetParameters();
                        var dom = new DatasourceParameterDomBuilder();
                        // The first refresh passes false and every later one passes true. The flag
                        // is set only after a successful build, so a failure leaves the next call
                        // treated as the first.
                        dom.CreateReportParametersForDatasourceParameters(parameters, this, _hasRefreshedReportParameters);
                        _hasRefreshedReportParameters = true;
                    }
                    finally
                    {
                        // The guard is cleared even when building the parameters throws, so later
                        // changes are still picked up.
                        _isInRefresh = false;
                    }
                }
            }
        }
    }
}
