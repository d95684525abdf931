/*
 * Exposes the component's configuration as properties. Most of them hold no state of their own and
 * instead read and write numbered options on a native core object through LlGetOption and
 * LlSetOption. Every such access goes through the Core getter, which picks a core for the calling
 * thread, so the same property can reach different cores from different threads. A few values are
 * cached in fields instead: license info, project password, language, debug flags, single-thread
 * mode, the four dialog style values and the designer preview flag. Changing Language closes and
 * reopens the native job, so it takes a snapshot of the core-backed options first and writes them
 * back afterwards. The dialog style properties are merged by UpdateDlgboxMode, which runs after
 * each of them changes and after every reopen.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using evrilix.ListLabel24.DesignerExtensions;
using evrilix.ListLabel24.Internal;
using evrilix.ListLabel24.Helpers;

namespace evrilix.ListLabel24
{
    /// <summary>
    /// The main component to be used to add print, export and design functionality to your application. It uses its own metafile 
    /// format to enable previewing, printing, exporting and architecture independency.
    /// </summary>
    public partial class ListLabel : Component, IDesignerFunctionEnumeration, IDesignerObjectEnumeration, IDisposable
    {
        #region Properties

        /// <summary>The internal low-level object core</summary>
        [Description("Access to the internal core methods.")]
        [Browsable(false)]
        public LlCore Core
        {
            // Picks the core that serves the caller, in priority order. A running single-threaded
            // print job wins first. Failing that, any thread other than the creating one gets its
            // own per-thread core. Otherwise the creating thread gets the shared _core. Both
            // lookups pass true as the second argument of GetCoreFromThreadId.
            get
            {
                // This branch ignores the caller's own thread. While ForceSingleThread is on and
                // the running-jobs collection holds an entry, every caller, the creating thread
                // included, is routed to the core registered for the thread id at its front. Peek
                // reads that entry without removing it. With ForceSingleThread off, the collection
                // is not consulted at all.
                if (ForceSingleThread && this.RunningPrintJobsInSingleThreadedMode.Count != 0)
                {
                    // A print job is running in main UI thread. So we can't use any other thread,
                    // because data provider code must call Get/Set-Method in the main UI thread.

                    // We need to find a LlCore object always returning the correct print job for the thread.
                    return GetCoreFromThreadId(this.RunningPrintJobsInSingleThreadedMode.Peek(), true);
                }
                else if (GetCurrentThreadId() != this._creatingThreadId)
                {
                    // A non-creating thread reaches this only when no single-threaded job is
                    // active, and its lookup is keyed by its own managed thread id.
                    return GetCoreFromThreadId(GetCurrentThreadId(), true);
                }

                // Reached only by the creating thread when no single-threaded job is running.
                return _core;
            }
        }

        /// <summary>
        /// Managed thread ids are what _creatingThreadId is compared against and what the
        /// per-thread core lookup is keyed by, so both sides must use this same source of ids.
        /// </summary>
        internal static int GetCurrentThreadId()
        {
            return System.Threading.Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// Unlike Core, this ignores the single-threaded job collection entirely. With
        /// threadSpecific true, even the creating thread goes through the per-thread lookup instead
        /// of getting _core. With false, every thread gets _core.
        /// </summary>
        internal LlCore InternalCore(bool threadSpecific)
        {
            if (threadSpecific)
            {
                return this.GetCoreFromThreadId(GetCurrentThreadId(), true);
            }
            else
            {
                return _core;
            }
        }

        /// <summary>Your license information.</summary>
        [Description("Sets your personal license information. Important: Has to be set before redistribution.")]
        [Browsable(true), DefaultValue("")]
        [LlCategory("Configurations")]
        public string LicensingInfo
        {
            get
            {
                // Returns the cached string, not a value read back from the core, so it reflects
                // the last successful assignment made on any thread.
                return _licensingInfo;
            }
            set
            {
                // The core is updated first, so if this call throws, the cache below keeps its old
                // value. Which core receives the string depends on the calling thread, as resolved
                // by Core.
                this.Core.LlSetOptionString(LlOptionString.LicensingInfo, value);
                _licensingInfo = value;
            }
        }

        /// <summary>Sets a project password for encryption of the project files.</summary>
        [Description("Sets a password for encryption of the project files")]
        [Browsable(true), DefaultValue("")]
        [LlCategory("Configurations")]
        public string ProjectPassword
        {
            get
            {
                // Same caching as LicensingInfo: the getter never queries the core.
                return _projectPassword;
            }
            set
            {
                this.Core.LlSetOptionString(LlOptionString.ProjectPassword, value);
                _projectPassword = value;
            }
        }

        /// <summary>Access to Fields.</summary>
        [Description("Access and add fields")]
        [Browsable(false)]
        public FieldCollection Fields
        {
            get
            {
                // Resolved through Core, so a worker thread or an active single-threaded job sees
                // the collection of its own core rather than the one on _core.
                return this.Core.Fields;
            }
        }

        /// <summary>Access to Variables.</summary>
        [Description("Access and add variables")]
        [Browsable(false)]
        public VariableCollection Variables
        {
            get
            {
                // Resolved per thread like Fields. The Language setter clears this collection on
                // every reopen.
                return this.Core.Variables;
            }
        }

        /// <summary> Access to ChartFields.</summary>
        [Description("Access and add chart fields")]
        [Browsable(false)]
        public ChartFieldCollection ChartFields
        {
            get
            {
                // Resolved per thread like Fields, and likewise cleared by every Language
                // assignment.
                return this.Core.ChartFields;
            }
        }

        /// <summary>Sets the language of the dialogs</summary>
        [Localizable(true)]
        [DefaultValue(LlLanguage.Default)]
        [Description("Sets the language for the configuration dialogs.")]
        [LlCategory("Designer")]
        public LlLanguage Language
        {
            get
            {
                return this._language;
            }
            set
            {
                // Stored before the reopen so that LlJobOpen below already receives the new value.
                this._language = value;

                // A handle of -1 means no job is open, and in that case the snapshot below is not
                // written back after the reopen.
                bool hasOpenJob = this.Core.Handle != -1;

                // Takes a snapshot of the options that would otherwise be lost when the job
                // closes, with each getter reading from the still-open job. These reads also
                // happen when no job is open, but the values are then discarded.
                LlUnits unit = this.Unit;
                string licInfo = this.LicensingInfo;
                string password = this.ProjectPassword;
                bool help = this.HelpAvailable;
                bool autoMultipage = this.AutoMultipage;
                bool spaceOpt = this.SpaceOptimization;
                bool varsCaseSensitive = this.VarsCaseSensitive;
                bool xlatVarNames = this.XlatVarNames;
                bool noPrintJobSupervision = this.NoPrintJobSupervision;
                bool createInfo = this.CreateInfo;
                bool vars2Field = this.AddVarsToFields;
                bool convertCRLF = this.ConvertCRLF;
                bool delayTableHeader = this.DelayTableHeader;
                int emfRes = this.EMFResolution;
                LlNewExpressions newExpressions = this.NewExpressions;
                bool noTableCheck = this.NoNoTableCheck;
                bool noParamCheck = this.NoParameterCheck;
                bool sortVars = this.SortVariables;
                LlStorageSystem storageSystem = this.StorageSystem;
                bool supportPagebreak = this.SupportPageBreak;
                LlTableColoring tableColoring = this.TableColoring;
                bool useBarSizes = this.UseBarcodeSizes;
                bool useHostprinter = this.UseHostprinter;
                bool interCharSpace = this.InterCharSpacing;
                bool includeFontDescent = this.IncludeFontDescent;
                bool useChartFields = this.UseChartFields;
                bool enableCallbacks = this.EnableCallbacks;
                bool checkUsedIdentifiers = this.CheckUsedIdentifiers;
                LlDialog3DText dialog3DText = this.Dialog3DText;
                bool compressStorage = this.CompressStorage;
                int previewZoom = this.PreviewZoom;
                bool incrementalPreview = this.IncrementalPreview;
                LlTabStop tabStops = this.TabStops;
                LlDialogBitmapButton dialogButtons = this.DialogButtons;
                LlDialogFrame dialogFrame = this.DialogFrame;
                LlDialogMode dialogMode = this.DialogMode;
                DataBindingMode dataBindingMode = this.DataBindingMode;
                int maximumIdleIterations = this.MaximumIdleIterationsPerObject;

                if (hasOpenJob)
                {
                    // The callback is detached only if callbacks were enabled, and before the job
                    // it was registered on is closed.
                    if (this.EnableCallbacks)
                    {
                        this.Core.LlSetNotificationCallback(null);
                    }

                    this.Core.LlJobClose();
                }

                // MaxRtfVersion is set from the cached field before the job is opened, which is
                // how the MaxRTFVersion setter gets its value applied. That property's getter
                // reads the value back from the core.
                this.Core.LlSetOption((int)LlOption.MaxRtfVersion, this._maxRTFVersion);
                // The enum value is passed to the core as an int, on whatever core Core resolves
                // to for the calling thread.
                this.Core.LlJobOpen((int)_language);

                // All three collections are emptied after the reopen, whether or not a job was
                // open before. Callers must therefore declare their fields, variables and chart
                // fields again after changing Language.
                this.Variables.Clear();
                this.Fields.Clear();
                this.ChartFields.Clear();

                // Writes the snapshot back through the same property setters, so each value goes
                // into the new job. Options not captured above, such as the representation code
                // properties, PreviewRectangle and DebugLogFilePath, are not reapplied here.
                if (hasOpenJob)
                {
                    // Restore Properties within the reinstantiated DLL.
                    this.LicensingInfo = licInfo;
                    this.ProjectPassword = password;
                    this.HelpAvailable = help;
                    this.AutoMultipage = autoMultipage;
                    this.SpaceOptimization = spaceOpt;
                    this.VarsCaseSensitive = varsCaseSensitive;
                    this.XlatVarNames = xlatVarNames;
                    this.CreateInfo = createInfo;
                    this.AddVarsToFields = vars2Field;
                    this.ConvertCRLF = convertCRLF;
                    this.DelayTableHeader = delayTableHeader;
                    this.EMFResolution = emfRes;
                    this.NewExpressions = newExpressions;
                    this.NoNoTableCheck = noTableCheck;
                    this.NoParameterCheck = noParamCheck;
                    this.SortVariables = sortVars;
                    this.StorageSystem = storageSystem;
                    this.SupportPageBreak = supportPagebreak;
                    this.TableColoring = tableColoring;
                    this.UseBarcodeSizes = useBarSizes;
                    this.UseHostprinter = useHostprinter;
                    this.InterCharSpacing = interCharSpace;
                    this.IncludeFontDescent = includeFontDescent;
                    this.UseChartFields = useChartFields;
                    // The restored EnableCallbacks value is the one the callback registration
                    // below checks.
                    this.EnableCallbacks = enableCallbacks;
                    this.CheckUsedIdentifiers = checkUsedIdentifiers;
                    this.Dialog3DText = dialog3DText;
                    this.CompressStorage = compressStorage;
                    this.PreviewZoom = previewZoom;
                    this.TabStops = tabStops;
                    this.DialogButtons = dialogButtons;
                    this.DialogFrame = dialogFrame;
                    this.DialogMode = dialogMode;
                    this.NoPrintJobSupervision = noPrintJobSupervision;
                    this.IncrementalPreview = incrementalPreview;
                    this.Unit = unit;
                    this.DataBindingMode = dataBindingMode;
                    this.MaximumIdleIterationsPerObject = maximumIdleIterations;
                }

                // Runs after every Language assignment and pushes the cached dialog fields into
                // the newly opened job. Because those four values live in fields, they need no
                // snapshot.
                this.UpdateDlgboxMode();

                // Switch Callback on:
                if (EnableCallbacks)
                {
                    // The handler is created once and kept in _callbackHandler, so later reopens
                    // register the same instance.
                    if (_callbackHandler == null)
                    {
                        // create handler object
                        _callbackHandler = new LlCallbackHandler(GeneralLlCallback);
                    }

                    // Registration happens on every reopen while EnableCallbacks is true. This
                    // pairs with the detach done before LlJobClose above.
                    this.Core.LlSetNotificationCallback(_callbackHandler);
                    // The mask value is fixed here and is not derived from any property.
                    this.Core.LlSetOption((int)LlOption.CallbackMask, 0x7EFFFFFF);
                }
            }
        }

        /// <summary>
        /// Enables callbacks
        /// </summary>
        [DefaultValue(true)]
        [Description("Allows to disable the callbacks/ events for performance purposes.")]
        [LlCategory("Configurations")]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public bool EnableCallbacks { get; set; }

        /// <summary>
        /// A plain flag stored on the component, and nothing in this file passes it to the core.
        /// The Language setter still snapshots and restores it like the core-backed options.
        /// </summary>
        [DefaultValue(true)]
        [Description("Allows to disable the UsedIdentifiers check.")]
        [LlCategory("Configurations")]
        [Browsable(false)]
        public bool CheckUsedIdentifiers { get; set; }

        /// <summary>Sets the debug mode</summary>
        [Description("Sets the debug mode. You may link multiple options like \"LlDebug.Enabled | LlDebug.LogToFile\".")]
        [DefaultValue(LlDebug.Disabled)]
        [LlCategory("Configurations")]
        public LlDebug Debug
        {
            get
            {
                // Returns the stored flags, which may include Enabled even if it was never
                // assigned directly.
                return this._debug;
            }
            set
            {
                // Logging without activated logging is not allowed
                if (value.HasFlag(LlDebug.PrinterInfo) || value.HasFlag(LlDebug.LogToFile))
                {
                    this._debug = value | LlDebug.Enabled;
                }
                else
                {
                    this._debug = value;
                }

                // LlSetDebug is called on the LlCore type, not on a core instance, so no
                // per-thread resolution happens here. The value is not part of the Language
                // snapshot.
                LlCore.LlSetDebug(this._debug);
            }
        }

        /// <summary>
        /// Allows plugging in our own logging implementation
        /// </summary>
        internal ILlLogger Logger
        {
            get
            {
                // Callers never get null: without an assigned logger, the shared dummy logger is
                // returned.
                return _logger ?? LoggingHelper.DummyLogger;
            }
        }

        internal bool HasExplicitLogger()
        {
            // An adapter of type LlCoreDebugSink2LoggerAdapter counts as no explicit logger, so
            // only a non-null logger of another type makes this true.
            return _logger != null && !(_logger is LoggingHelper.LlCoreDebugSink2LoggerAdapter);
        }

        /// <summary>Sets the debug log file name</summary>
        [Description("Sets the log file's path if log to file is enabled (Debug = LlDebug.Enabled | LlDebug.LogToFile.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [LlCategory("Configurations")]
        public string DebugLogFilePath
        {
            get
            {
                try
                {
                    // Read from the resolved core on every access rather than cached.
                    return this.Core.LlGetOptionString(LlOptionString.LogFilePath);
                }
                catch (ListLabelException)
                {
                    // Only a ListLabelException from the core is turned into null; other exception
                    // types still propagate.
                    return null;
                }
            }
            set
            {
                // The core receives an empty string in place of null, never null itself.
                string newValue = value ?? string.Empty;
                this.Core.LlSetOptionString(LlOptionString.LogFilePath, newValue);
            }
        }

        /// <summary>Toggles the 3D text style on button display in dialogs.</summary>
        [DefaultValue(LlDialog3DText.Texts_2D)]
        [Description("Determines whether button texts are displayed in 3D-style or not.")]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        [LlCategory("Designer")]
        public LlDialog3DText Dialog3DText
        {
            get
            {
                // Held only in a field; the core sees this value solely through UpdateDlgboxMode.
                return this._dialog3DText;
            }
            set
            {
                // The field must be set before UpdateDlgboxMode runs, since that method is what
                // passes the value on.
                this._dialog3DText = value;
                this.UpdateDlgboxMode();
            }
        }

        /// <summary>Toggles the display of buttons with bitmaps.</summary>
        [DefaultValue(LlDialogBitmapButton.Without_Bitmaps)]
        [Description("Determines whether button are displayed with bitmaps or not.")]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        [LlCategory("Designer")]
        public LlDialogBitmapButton DialogButtons
        {
            get
            {
                // Field-backed like Dialog3DText, with no core read.
                return this._dialogButtons;
            }
            set
            {
                // Same order as Dialog3DText: store first, then merge through UpdateDlgboxMode.
                this._dialogButtons = value;
                this.UpdateDlgboxMode();
            }
        }

        /// <summary>Customize the dialog box frame.</summary>
        [DefaultValue(LlDialogFrame.Standard)]
        [Description("Sets different frame styles for dialogs.")]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        [LlCategory("Designer")]
        public LlDialogFrame DialogFrame
        {
            get
            {
                // Field-backed, so it survives a Language reopen and is reapplied there by
                // UpdateDlgboxMode.
                return this._dialogFrame;
            }
            set
            {
                // Store first, then merge through UpdateDlgboxMode.
                this._dialogFrame = value;
                this.UpdateDlgboxMode();
            }
        }

        /// <summary>Toggles the dialog box style.</summary>
        [DefaultValue(LlDialogMode.Office2003)]
        [Description(" Sets the dialog box style.")]
        [LlCategory("Designer")]
        public LlDialogMode DialogMode
        {
            get
            {
                // Field-backed like the other dialog style values.
                return this._dialogMode;
            }
            set
            {
                // Store first, then merge through UpdateDlgboxMode.
                this._dialogMode = value;
                this.UpdateDlgboxMode();
            }
        }

        /// <summary>Adds Variables to Fields</summary>
        [DefaultValue(false)]
        [Description("If true, variables are also displayed in field select dialogs.")]
        [LlCategory("Designer")]
        public bool AddVarsToFields
        {
            get
            {
                // The option is read as an int, and only exactly 1 reads as true, so any other
                // value the core holds reads as false. The boolean properties below share this
                // pattern, except CompressStorage.
                return (int)this.Core.LlGetOption((int)LlOption.AddVarsToFields) == 1;
            }
            set
            {
                // Convert.ToInt32 maps true to 1 and false to 0, which is the pair the getter
                // expects.
                this.Core.LlSetOption((int)LlOption.AddVarsToFields, Convert.ToInt32(value));
            }
        }

        /// <summary>Page breaks can be handled automatically</summary>
        [DefaultValue(true)]
        [Description("Page breaks are handled automatically. The user is still informed about page breaks.")]
        [LlCategory("Print")]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public bool AutoMultipage
        {
            get
            {
                // Same reading, where only 1 means true. The value is part of the Language
                // snapshot.
                return (int)this.Core.LlGetOption((int)LlOption.AutoMultiPage) == 1;
            }
            set
            {
                // Writes 1 or 0 to the resolved core.
                this.Core.LlSetOption((int)LlOption.AutoMultiPage, Convert.ToInt32(value));
            }
        }

        /// <summary>Determines whether files stored in preview format are compressed or not</summary>
        [DefaultValue(false)]
        [Description("The preview files are stored in a compressed format.")]
        [LlCategory("Preview")]
        public bool CompressStorage
        {
            get
            {
                // Unlike the other flags, only the low 8 bits are tested. Stored -1 gives 255 and
                // reads true, 0 reads false, and a stored 256 would read false.
                return ((((int)this.Core.LlGetOption((int)LlOption.CompressStorage)) & 255) != 0);
            }
            set
            {
                // True is written as -1, with all bits set, rather than 1, and the masked getter
                // still reads that as true.
                this.Core.LlSetOption((int)LlOption.CompressStorage, value ? -1 : 0);
            }
        }

        /// <summary>CR-LF combinations in field and variable contents are changed to LF.</summary>
        [DefaultValue(true)]
        [Description("CR-LF combinations in field and variable contents are changed to LF. This setting prevents doubled line feeds.")]
        [LlCategory("Print")]
        public bool ConvertCRLF
        {
            get
            {
                // Only 1 reads as true. The value is part of the Language snapshot.
                return (int)this.Core.LlGetOption((int)LlOption.ConvertCRLF) == 1;
            }
            set
            {
                this.Core.LlSetOption((int)LlOption.ConvertCRLF, Convert.ToInt32(value));
            }
        }

        [DefaultValue(true)]
        [Description("If this property is set to TRUE, informations about the creation are being added to the project file. This information contains e.g. the date and main DLL version info.")]
        [LlCategory("Designer")]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public bool CreateInfo
        {
            get
            {
                // Backed by the SetCreationInfo option, whose name differs from the property's.
                return (int)this.Core.LlGetOption((int)LlOption.SetCreationInfo) == 1;
            }
            set
            {
                this.Core.LlSetOption((int)LlOption.SetCreationInfo, Convert.ToInt32(value));
            }
        }

        /// <summary>
        /// If true (default) then we invoke the Designer automatically
        /// </summary>
        [DefaultValue(true)]
        [Description("If this property is set to TRUE, a Designer preview is available in databound mode.")]
        [LlCategory("Designer")]
        public bool AutoDesignerPreview
        {
            get
            {
                // Held only in a field. The core is never told, and Language neither snapshots nor
                // restores it.
                return this.autoDesignerPreview;
            }
            set
            {
                this.autoDesignerPreview = value;
            }
        }

        /// <summary>
        /// If true, then the whole print job is done in the designer print dialog thread and not in a separate thread.
        /// </summary>
        [DefaultValue(false)]
        [Description("If this property is set to TRUE, the Designer preview will be executed in the main UI thread.")]
        [LlCategory("Designer")]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public bool ForceSingleThread
        {
            // Returns the field, not the core option, so it reads only what was last assigned
            // through this setter. ForceSingleThread is not part of the Language snapshot.
            get { return this._forceSingleThread; }
            set
            {
                // This write itself goes through Core, which reads ForceSingleThread. At this
                // point the field still holds the old value, so the core is resolved under the
                // previous mode.
                this.Core.LlSetOption((int)LlOption.DesignerPrintSingleThreaded, value ? 1 : 0);
                if (value)
                {
                    // single-threaded mode requires access to the real data coming from another waiting thread.
                    this.Core.LlSetOption((int)LlOption.DataproviderThreadedness, 0);
                }

                // Assigned last, after both core options have been written.
                this._forceSingleThread = value;
            }
        }

        /// <summary>Determines whether empty tables are also printed, i.e. headers are delayed if table is empty.</summary>
        [DefaultValue(true)]
        [Description("If this property is set to TRUE the header of a table will only be printed if data for the table is supplied.")]
        [LlCategory("Designer")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool DelayTableHeader
        {
            get
            {
                // Only 1 reads as true. The value is part of the Language snapshot.
                return (int)this.Core.LlGetOption((int)LlOption.DelayTableHeader) == 1;
            }
            set
            {
                this.Core.LlSetOption((int)LlOption.DelayTableHeader, Convert.ToInt32(value));
            }
        }

        /// <summary>Sets the resolution of the temporary metafile</summary>
        [DefaultValue(0)]
        [Description("Sets the resolution for the temporary metafile, which is created during print to preview, printer or file, to 1/n mm.")]
        [LlCategory("Print")]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public int EMFResolution
        {
            get
            {
                // Passed through unchanged in both directions, with no range check in this
                // property.
                return (int)this.Core.LlGetOption((int)LlOption.EmfResolution);
            }
            set
            {
                this.Core.LlSetOption((int)LlOption.EmfResolution, value);
            }
        }

        /// <summary>Sets the character representing the separator (divider) in the expression wizard dialog.</summary>
        [DefaultValue(164)]
        [Description("Sets the code of the character that is used to divide an expression in multiple lines in the expression wizard. This value might have to be set when using foreign languages or character sets.")]
        [LlCategory("Representation Codes")]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public int ExpressionSeparator
        {
            get
            {
                // A raw character code. It is not in the Language snapshot, so after a reopen it
                // reads whatever the new job holds.
                return (int)this.Core.LlGetOption((int)LlOption.ExpressionSeparatorRepresentationCode);
            }
            set
            {
                this.Core.LlSetOption((int)LlOption.ExpressionSeparatorRepresentationCode, value);
            }
        }

        /// <summary>Determines whether to show help buttons or not.</summary>
        [DefaultValue(true)]
        [Description("Determines whether to show help buttons or not.")]
        [LlCategory("Designer")]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public bool HelpAvailable
        {
            get
            {
                // Only 1 reads as true. The value is restored after a Language reopen.
                return (int)this.Core.LlGetOption((int)LlOption.HelpAvailable) == 1;
            }
            set
            {
                this.Core.LlSetOption((int)LlOption.HelpAvailable, Convert.ToInt32(value));
            }
        }

        /// <summary>Specifies whether the positioning of a left-justified text should be calculated with
        /// or without consideration of the font&rsquo;s descent.</summary>
        [DefaultValue(true)]
        [Description("When using fonts with extreme descent the descent is added to the line height.")]
        [LlCategory("Print")]
        public bool IncludeFontDescent
        {
            get
            {
                // Only 1 reads as true. The value is restored after a Language reopen.
                return (int)this.Core.LlGetOption((int)LlOption.IncludeFontDescent) == 1;
            }
            set
            {
                this.Core.LlSetOption((int)LlOption.IncludeFontDescent, Convert.ToInt32(value));
            }
        }

        /// <summary>Allow spacing between the individual characters to be varied when using block justification</summary>
        [DefaultValue(false)]
        [Description("When using justified text the spacing between the individual characters can be varied. This yields a more harmonic justification.")]
        [LlCategory("Print")]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public bool InterCharSpacing
        {
            get
            {
                // Only 1 reads as true. The value is restored after a Language reopen.
                return (int)this.Core.LlGetOption((int)LlOption.InterCharSpacing) == 1;
            }
            set
            {
                this.Core.LlSetOption((int)LlOption.InterCharSpacing, Convert.ToInt32(value));
            }
        }

        /// <summary>Sets the character representing a line break lock</summary>
        [DefaultValue(3)]
        [Description("Character code of the character that represents a 'line break lock' in the Designer. This value might have to be set when using foreign languages or character sets.")]
        [LlCategory("Representation Codes")]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public int LockNextChar
        {
            get
            {
                // A raw character code that, like ExpressionSeparator, is not reapplied after a
                // Language reopen.
                return (int)this.Core.LlGetOption((int)LlOption.LockNextCharRepresentationCode);
            }
            set
            {
                this.Core.LlSetOption((int)LlOption.LockNextCharRepresentationCode, value);
            }
        }

        /// <summary>Can only be used if the reference List &amp; Label 24.dll is used, not in the combination of the file hosting versions called List &amp; Label 24.Net.dll and List &amp; Label 24.x64.dll.</summary>
        [Description("The Windows RTF control is used. As there are different versions of this control, List & Label has to know which version to use. With this property you provide the maximum version number for List & Label to use.\nHEX0100: Version 1.0\nHEX0200: Version 2.0\n")]
        [LlCategory("Print")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public int MaxRTFVersion
        {
            get
            {
                // Reads the live core option, which the Language setter writes from _maxRTFVersion
                // just before opening the job.
                return (int)this.Core.LlGetOption((int)LlOption.MaxRtfVersion);
            }
            set
            {
                // because this assignment is already called once to the real instance within the constructor, we exit here to avoid
                // recursion
                if (GetCurrentThreadId() == this._creatingThreadId)
                {
                    _maxRTFVersion = value;
                    this.Language = Language;
                }
            }
        }

        /// <summary>Sets the unit of measurement for coordinates e.g. of objects.</summary>
        [DefaultValue(LlUnits.SysDefault)]
        [Description("Sets the smallest length unit.")]
        [LlCategory("Print")]
        public LlUnits Unit
        {
            get
            {
                // The stored int is cast to the enum, so a number with no matching member still
                // yields an LlUnits value.
                return (LlUnits)(int)this.Core.LlGetOption((int)LlOption.Units);
            }
            set
            {
                // Part of the Language snapshot, and restored near the end of it.
                this.Core.LlSetOption((int)LlOption.Units, (int)value);
            }
        }

        /// <summary>Defines the expression mode to be used. Call method <code>LlNewExpressionVariable</code> and the Expression editor's behavior will differ depending on
        /// whether you want to declare a <see cref="LlNewExpressions.Formula">formula</see> or a <see cref="LlNewExpressions.Pascal">pascal</see> (=legacy) expression.</summary>
        [DefaultValue(LlNewExpressions.Formula)]
        [Description("Determines the used expression mode.")]
        [LlCategory("Designer")]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public LlNewExpressions NewExpressions
        {
            get
            {
                // Same plain int-to-enum cast as Unit.
                return (LlNewExpressions)(int)this.Core.LlGetOption((int)LlOption.NewExpressions);
            }
            set
            {
                this.Core.LlSetOption((int)LlOption.NewExpressions, (int)value);
            }
        }

        /// <summary>For project files of type LlProject.List: Check for usage of Table is skipped</summary>
        [DefaultValue(true)]
        [Description("If a LlProject.List typed project is loaded, a check for a table is usually performed. If this option is set to TRUE, the check is ommited.")]
        [LlCategory("Print")]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public bool NoNoTableCheck
        {
            get
            {
                // Only 1 reads as true. The value is restored after a Language reopen.
                return (int)this.Core.LlGetOption((int)LlOption.NoNoTableCheck) == 1;
            }
            set
            {
                this.Core.LlSetOption((int)LlOption.NoNoTableCheck, Convert.ToInt32(value));
            }
        }

        /// <summary>If set to ON, checks vor valid function parameters are skipped.</summary>
        [DefaultValue(false)]
        [Description("List & Label usually checks all function parameters for validity. You may switch off this check by setting this property to TRUE. This can  provide a higher printing speed.")]
        [LlCategory("Print")]
        public bool NoParameterCheck
        {
            get
            {
                // Only 1 reads as true. The value is restored after a Language reopen.
                return (int)this.Core.LlGetOption((int)LlOption.NoParameterCheck) == 1;
            }
            set
            {
                this.Core.LlSetOption((int)LlOption.NoParameterCheck, Convert.ToInt32(value));
            }
        }

        /// <summary>Representation character for the 'phantom space'.</summary>
        [DefaultValue(2)]
        [Description("This option is used to select the representation character for the 'phantom space'. A 'phantom space' is used to mark the position in a word where a line break may occur. This value might have to be set when using foreign languages or character sets.")]
        [LlCategory("Representation Codes")]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public int PhantomSpace
        {
            get
            {
                // A raw character code that is not part of the Language snapshot.
                return (int)this.Core.LlGetOption((int)LlOption.PhantomspaceRepresentationCode);
            }
            set
            {
                this.Core.LlSetOption((int)LlOption.PhantomspaceRepresentationCode, value);
            }
        }
        /// <summary>
        /// Sets the maximum number of attempt to print an idle object - a measurement to prevent endless loops if non-wrappable content is exceeding the available space
        /// </summary>
        [DefaultValue(0)]
        [Description("This option is used to set the maximum number of attempts to print an object. Useful to prevent endless loops if non-wrappable content is exceeding the available space. Default '0' means 'no limit'")]
        [LlCategory("Print")]
        public int MaximumIdleIterationsPerObject
        {
            get
            {
                // Uses the option number directly instead of an LlOption member, so the getter and
                // setter must keep the same number.
                return (int)this.Core.LlGetOption(338);
            }
            set
            {
                this.Core.LlSetOption(338, value);
            }
        }

        /// <summary>Return and set dimension and position of the window at last preview call.</summary>
        [DefaultValue(typeof(Rectangle), "-1,-1,1,1")]
        [Description("The dimension and position of the window at the last call of the preview.")]
        [LlCategory("Preview")]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public Rectangle PreviewRectangle
        {
            get
            {
                // Each coordinate is a separate option, read one after another, and the rectangle
                // is assembled from whatever those four hold.
                int left = (int)this.Core.LlGetOption((int)LlOption.Preview_RectLeft);
                int top = (int)this.Core.LlGetOption((int)LlOption.Preview_RectTop);
                int width = (int)this.Core.LlGetOption((int)LlOption.Preview_RectWidth);
                int height = (int)this.Core.LlGetOption((int)LlOption.Preview_RectHeight);
                return new Rectangle(left, top, width, height);
            }
            set
            {
                // Written in the order left, top, width, height. Rectangle.Left equals X, so the
                // stored left is the X coordinate. Not part of the Language snapshot.
                this.Core.LlSetOption((int)LlOption.Preview_RectLeft, value.Left);
                this.Core.LlSetOption((int)LlOption.Preview_RectTop, value.Top);
                this.Core.LlSetOption((int)LlOption.Preview_RectWidth, value.Width);
                this.Core.LlSetOption((int)LlOption.Preview_RectHeight, value.Height);
            }
        }

        /// <summary>Set real data preview zoom factor.</summary>
        [DefaultValue(100)]
        [Description("Initial real data preview zoom factor in percents.")]
        [LlCategory("Preview")]
        public int PreviewZoom
        {
            get
            {
                // A raw percentage with no range check. It is part of the Language snapshot.
                return (int)this.Core.LlGetOption((int)LlOption.Preview_Zoom_Percent);
            }
            set
            {
                this.Core.LlSetOption((int)LlOption.Preview_Zoom_Percent, value);
            }
        }

        /// <summary>Toggles whether variables and fields are listed alphabetically on selection dialogs.</summary>
        [DefaultValue(true)]
        [Description("Fields and variables are ordered alphabetically in the selection dialogs.")]
        [LlCategory("Designer")]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public bool SortVariables
        {
            get
            {
                // Only 1 reads as true. The value is restored after a Language reopen.
                return (int)this.Core.LlGetOption((int)LlOption.SortVariables) == 1;
            }
            set
            {
                this.Core.LlSetOption((int)LlOption.SortVariables, Convert.ToInt32(value));
            }
        }

        /// <summary>Whitespace optimization for designer width.</summary>
        [DefaultValue(true)]
        [Description("If set to TRUE, multiple blanks in text are optimized. The property affects only texts created afterwards.")]
        [LlCategory("Designer")]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public bool SpaceOptimization
        {
            get
            {
                // Only 1 reads as true. The value is restored after a Language reopen.
                return (int)this.Core.LlGetOption((int)LlOption.SpaceOptimization) == 1;
            }
            set
            {
                this.Core.LlSetOption((int)LlOption.SpaceOptimization, Convert.ToInt32(value));
            }
        }

        /// <summary>Old or new files storage system.</summary>
        [DefaultValue(LlStorageSystem.SingleFile)]
        [Description("Determines whether the uses the old (multiple files) or new (single file) method to store data for preview.")]
        [LlCategory("Preview")]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public LlStorageSystem StorageSystem
        {
            get
            {
                // The stored int is cast to the enum, with no check that it names a member.
                return (LlStorageSystem)(int)this.Core.LlGetOption((int)LlOption.StorageSystem);
            }
            set
            {
                this.Core.LlSetOption((int)LlOption.StorageSystem, (int)value);
            }
        }

        /// <summary>Toggles the possibility to use of page brakes.</summary>
        [DefaultValue(true)]
        [Description("Determines whether the 'page break' check box is shown and can be checked by the user.")]
        [LlCategory("Designer")]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public bool SupportPageBreak
        {
            get
            {
                // Only 1 reads as true. The value is restored after a Language reopen.
                return (int)this.Core.LlGetOption((int)LlOption.SupportPagebreak) == 1;
            }
            set
            {
                this.Core.LlSetOption((int)LlOption.SupportPagebreak, Convert.ToInt32(value));
            }
        }

        /// <summary>Toggle of background color on tables.</summary>
        [DefaultValue(LlTableColoring.ListLabel)]
        [Description("This property sets the table coloring mode.")]
        [LlCategory("Print")]
        public LlTableColoring TableColoring
        {
            get
            {
                // The stored int is cast to the enum. The value is part of the Language snapshot.
                return (LlTableColoring)(int)this.Core.LlGetOption((int)LlOption.TableColoring);
            }
            set
            {
                this.Core.LlSetOption((int)LlOption.TableColoring, (int)value);
            }
        }

        /// <summary>Set/ Retrieve represenation code for tabulators.</summary>
        [DefaultValue(247)]
        [Description("This property sets the char representing the tab.")]
        [LlCategory("Representation Codes")]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public int Tab
        {
            get
            {
                // A raw character code that is not part of the Language snapshot.
                return (int)this.Core.LlGetOption((int)LlOption.TabRepresentationCode);
            }
            set
            {
                this.Core.LlSetOption((int)LlOption.TabRepresentationCode, value);
            }
        }

        /// <summary>Sets the tabstop behaviour for normal text objects.</summary>
        [DefaultValue(LlTabStop.Delete)]
        [Description("Determines what to do with tabulators.")]
        [LlCategory("Designer")]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public LlTabStop TabStops
        {
            get
            {
                // The stored int is cast to the enum. The value is restored after a Language
                // reopen.
                return (LlTabStop)(int)this.Core.LlGetOption((int)LlOption.TabStops);
            }
            set
            {
                this.Core.LlSetOption((int)LlOption.TabStops, (int)value);
            }
        }

        /// <summary>Get or set representation code for the 'text quote' control code.</summary>
        [DefaultValue(1)]
        [Description("Sets the code of the character that is used to embrace text saved in the project file. Thus this character may not occur in the normal text.This value might have to be set when using foreign languages or character sets.")]
        [LlCategory("Representation Codes")]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public int TextQuote
        {
            get
            {
                // A raw character code that is not part of the Language snapshot.
                return (int)this.Core.LlGetOption((int)LlOption.TextquoteRepresentationCode);
            }
            set
            {
                this.Core.LlSetOption((int)LlOption.TextquoteRepresentationCode, value);
            }
        }

        /// <summary>Toggles whether printing the barcode bars in its original size.</summary>
        [DefaultValue(false)]
        [Description("If this Property is set to TRUE, the sizes of the barcode bars are printed according to the respective standard.")]
        [LlCategory("Designer")]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public bool UseBarcodeSizes
        {
            get
            {
                // Only 1 reads as true. The value is restored after a Language reopen.
                return (int)this.Core.LlGetOption((int)LlOption.UseBarcodeSizes) == 1;
            }
            set
            {
                this.Core.LlSetOption((int)LlOption.UseBarcodeSizes, Convert.ToInt32(value));
            }
        }
        #endregion
    }
}
