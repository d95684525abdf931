using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace evrilix.ListLabel24
{
    partial class ListLabel
    {
        /// <summary>
        /// Allows to add custom designer funtions.
        /// </summary>
        [
        Description("Allows to add custom designer funtions."),
        LlCategory(CategoryDesigner),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
        ]
        public DesignerFunctionCollection DesignerFunctions
        {
            // Get-only. With DesignerSerializationVisibility.Content the forms designer writes the
            // collection's items into this existing instance instead of assigning a new one.
            get { return _designerFunctions; }
        }
        /// <summary>
        /// Allows to add custom designer objects.
        /// </summary>
        [
        Description("Allows to add custom designer objects."),
        LlCategory(CategoryDesigner),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
        ]
        public DesignerObjectCollection DesignerObjects
        {
            get { return _designerObjects; }
        }

        /// <summary>
        /// Allows to add custom designer actions.
        /// </summary>
        [
        Description("Allows to add custom designer actions."),
        LlCategory(CategoryDesigner),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
        ]
        public DesignerActionCollection DesignerActions
        {
            get { return _designerActions; }
        }

        #region event probing
        /// <summary>
        /// Probes the methods that has been assigned to the OnDrilldownJob event
        /// </summary>
        /// <param name="e">Containing parameters to give information about the drilldown job</param>
        protected virtual void OnDrilldownJob(DrilldownJobEventArgs e)
        {
            // Raising is delegated to Core instead of invoking the event here as the other probes
            // do.
            Core.OnDrilldownJob(this, e);
        }
        /// <summary>
        /// Probes the methods that has been assigned to the HandleHyperlinkAction event
        /// </summary>
        /// <param name="e">Containing parameters to give information about a possible hyperlink click</param>
        protected virtual void OnHandleHyperlinkAction(HyperLinkClickedEventArgs e)
        {
            if (HandleHyperlinkAction != null)
                HandleHyperlinkAction(this, e);
        }

        /// <summary>
        /// Probes the methods that has been assigned to the OnViewerPrint event
        /// </summary>
        /// <param name="e">Containing parameters to give information about the page printing behavior of the viewer</param>
        protected virtual void OnViewerPrint(ViewerPrintEventArgs e)
        {
            if (ViewerPrint != null)
                ViewerPrint(this, e);
        }

        /// <summary>
        /// Probes the methods that has been assigned to the InplaceDesignerClosed event
        /// </summary>
        /// <param name="e">Containing parameters to give information about the designer being closed</param>
        protected virtual void OnInplaceDesignerClosed(EventArgs e)
        {
            if (InplaceDesignerClosed != null)
                InplaceDesignerClosed(this, e);
        }
        internal virtual void OnPrintJobFinished(EventArgs e)
        {
            if (PrintingFinished != null)
                PrintingFinished(this, e);
        }
        internal virtual void OnTriggeredJobInUIThread(TriggeredJobInUIThreadEventArgs e)
        {
            if (TriggeredJobInUIThread != null)
                TriggeredJobInUIThread(this, e);
        }

        internal virtual void OnDelayedValue(DelayedValueEventArgs e)
        {
            if (DelayedValue != null)
                DelayedValue(this, e);
        }

        /// <summary>
        /// Probes the methods that has been assigned to the OnModifyMetafile event
        /// </summary>
        /// <param name="e">Containing parameters to give information about the page being rendered</param>
        protected virtual void OnModifyMetafile(ModifyMetafileEventArgs e)
        {
            if (ModifyMetafile != null)
                ModifyMetafile(this, e);
        }

        /// <summary>
        /// Probes the methods that has been assigned to the OnNotifyMetafilePage event
        /// </summary>
        /// <param name="e">Containing parameters to give information about generation of a page</param>
        protected virtual void OnNotifyMetafilePage(NotifyEmfPageEventArgs e)
        {
            if (NotifyMetafilePage != null)
                NotifyMetafilePage(this, e);
        }

        /// <summary>
        /// Probes the methods that has been assigned to the OnQueryFileNameForExportJob event
        /// </summary>
        /// <param name="e">Containing parameters about the export job which is about to start</param>
        protected virtual void OnQueryFileNameForExportJob(QueryFileNameForExportJobEventArgs e)
        {
            if (QueryFileNameForExportJob != null)
                QueryFileNameForExportJob(this, e);
        }

        /// <summary>
        /// Probes the methods that has been assigned to the ViewerActionResult event
        /// </summary>
        /// <param name="e">Containing parameters about the action the viewer just did</param>
        protected virtual void OnViewerActionResult(ViewerActionResultEventArgs e)
        {
            if (ViewerActionResult != null)
                ViewerActionResult(this, e);
        }
        #endregion

        /// <summary>
        /// Loads the specified project (if that property is set), optionally saves the project afterwards
        /// and lets the user edit the layout of the specified project
        /// </summary>
        public void Design()
        {
            // data assigned - headless mode
            if (DataSource != null)
            {
                // With data the type comes from AutoProjectType; otherwise a list project with
                // NoSelect is designed.
                this.Design(AutoProjectType);
            }

            // use standard project
            else
            {
                this.Design(LlProject.List | LlProject.NoSelect);
            }
        }

        /// <summary>
        /// Loads the specified project (if that property is set), optionally saves the project afterwards
        /// and lets the user edit the layout of the specified project
        /// </summary>
        /// <param name="projectType">
        /// The type of project which should be designed.
        /// Valid project types are those found in the LlProject enumeration.
        /// The NoSelect, NoName and NoNameInTitle flags are also applied.
        /// If the specified projectType is LlDynamicCriteria, the Expression editor will be visible.
        /// </param>
        public void Design(LlProject projectType)
        {
            // data assigned - headless mode
            if (DataSource != null)
            {
                // AutoProjectStream takes precedence over AutoProjectFile when both are set.
                if (AutoProjectStream == null)
                {
                    this.Design(AutoDialogTitle, projectType, AutoProjectFile, this.AutoShowSelectFile);
                }
                else
                {
                    this.Design(projectType, AutoProjectStream, AutoPrinterSettingsStream);
                }

            }

            // use standard project
            else
            {
                // Without data the file dialog opens with no preset file.
                this.Design(null, projectType, string.Empty, true);
            }

        }

        /// <summary>
        /// Loads the specified project (if that property is set), optionally saves the project afterwards
        /// and lets the user edit the layout of the specified project
        /// </summary>
        /// <param name="projectType">
        /// The type of project which should be designed.
        /// Valid project types are those found in the LlProject enumeration.
        /// The NoSelect, NoName and NoNameInTitle flags are also applied.
        /// If the specified projectType is LlDynamicCriteria, the Expression editor will be visible.
        /// </param>
        /// <param name="projectFile">
        /// The project filename to be designed.
        /// </param>
        public void Design(LlProject projectType, string projectFile)
        {
            // data assigned - headless mode
            if (DataSource != null)
            {
                // With data assigned, an explicit file still shows the file dialog when
                // AutoShowSelectFile is set.
                Design(AutoDialogTitle, projectType, projectFile, AutoShowSelectFile);
            }

            // use standard project
            else
            {
                this.Design(null, projectType, projectFile, false);
            }
        }

        /// <summary>
        /// Loads the specified project (if that property is set), optionally saves the project afterwards
        /// and lets the user edit the layout of the specified project
        /// </summary>
        /// <param name="projectType">
        /// The type of project which should be designed.
        /// Valid project types are those found in the LlProject enumeration.
        /// The NoSelect, NoName and NoNameInTitle flags are also applied.
        /// If the specified projectType is LlDynamicCriteria, the Expression editor will be visible.
        /// </param>
        /// <param name="projectStream">
        /// The project file stream to be designed.
        /// </param>
        public void Design(LlProject projectType, Stream projectStream)
        {
            this.Design(projectType, projectStream, null);
        }


        /// <summary>
        /// Loads the specified project (if that property is set), optionally saves the project afterwards
        /// and lets the user edit the layout of the specified project
        /// </summary>
        /// <param name="projectType">
        /// The type of project which should be designed.
        /// Valid project types are those found in the LlProject enumeration.
        /// The NoSelect, NoName and NoNameInTitle flags are also applied.
        /// If the specified projectType is LlDynamicCriteria, the Expression editor will be visible.
        /// </param>
        /// <param name="projectStream">
        /// The project file stream to be designed.
        /// </param>
        /// <param name="printerSettingsStream">
        /// The stream containing the printer settings to be loaded (Null allowed)
        /// </param>
        public void Design(LlProject projectType, Stream projectStream, Stream printerSettingsStream)
        {
            if (projectStream == null)
            {
                throw new ArgumentNullException("projectStream");
            }

            // prepare streams for designer usage
            string projectFile = StreamSerializationHelper.StreamToFile(projectStream, "llstream",
                FileExtensions.GetFileExtension(projectType, LlFileType.Project), true);
            // The designer works on files, so the streams are copied to temp files first and
            // copied back afterwards.
            string printerSettingsFile = string.Empty;
            // The printer settings copy takes the project copy's path as its base name. The
            // cleanup below can then find it with the same file name pattern.
            if (printerSettingsStream != null)
            {
                printerSettingsFile = StreamSerializationHelper.StreamToFile(printerSettingsStream, projectFile,
                    FileExtensions.GetFileExtension(projectType, LlFileType.PrinterSettings), false);
            }

            try
            {
                // Set before designing. It is cleared only when no inplace designer handle is set;
                // otherwise it stays true.
                Core.IsDesigningFromStream = true;

                // data assigned - headless mode
                if (DataSource != null)
                {
                    // The file dialog is disabled, so the designer edits the temp copy that is
                    // written back to the stream.
                    this.Design(AutoDialogTitle, projectType, projectFile, false);
                }

                // use standard project
                else
                {
                    this.Design(null, projectType, projectFile, false);
                }
            }
            finally
            {
                // With an inplace designer handle, write-back and cleanup are skipped here. The
                // temp file names are kept in the LastInplaceDesigner properties instead.
                if (InplaceDesignerHandle == IntPtr.Zero)
                {
                    // Runs from finally, so the caller's stream receives the file content even
                    // when designing threw.
                    StreamSerializationHelper.FileToStream(projectFile, projectStream, false);
                    if (!string.IsNullOrEmpty(printerSettingsFile))
                    {
                        StreamSerializationHelper.FileToStream(printerSettingsFile, printerSettingsStream, false);
                    }
                    // Example: a copy named abc.ext gives the pattern abc.* in the same folder,
                    // which matches every file sharing that base name.
                    string basefilepath = Path.ChangeExtension(projectFile, "*");
                    foreach (string file in Directory.GetFiles(Path.GetDirectoryName(basefilepath), Path.GetFileName(basefilepath)))
                    {
                        // Files with extension .ll, compared without case, are left in place. .ll
                        // is the extension SimplePrint derives from a project name for preview
                        // output.
                        if (File.Exists(file) && string.Compare(Path.GetExtension(file), ".ll", true) != 0)
                        {
                            File.Delete(file);
                        }
                    }
                    Core.IsDesigningFromStream = false;
                }
                else
                {
                    LastInplaceDesignerPrinterSettingsFile = printerSettingsFile;
                    LastInplaceDesignerProjectFile = projectFile;
                }
            }
        }

        /// <summary>
        /// Loads the specified project (if that property is set), optionally saves the project afterwards
        /// and lets the user edit the layout of the specified project.
        /// </summary>
        /// <param name="designerTitle">The caption text of the file selection dialog, if shown.</param>
        /// <param name="projectType">
        /// The type of project which should be designed.
        /// Valid project types are those found in the LlProject enumeration.
        /// The NoSelect, NoName and NoNameInTitle flags are also applied.
        /// If the specified projectType is LlDynamicCriteria, the Expression editor will be visible.
        /// </param>
        /// <param name="projectFile">
        /// The project filename to be designed.
        /// </param>
        /// <param name="showFileSelect">
        /// If True a file selection dialog box is presented allowing the user to choose another project to be designed or
        /// create a new one.
        /// </param>
        public void Design(string designerTitle, LlProject projectType, string projectFile, bool showFileSelect)
        {
            this.Design(null, Core.GetActiveWindow(), designerTitle, projectType, projectFile, showFileSelect);
        }

        /// <summary>
        /// Loads the specified project (if that property is set), optionally saves the project
        /// afterwards and lets the user edit the layout of the specified project.
        /// </summary>
        /// <param name="userData">The object to be passed into the events.</param>
        /// <param name="owner">Handle of the parent window.</param>
        /// <param name="designerTitle">The caption text of the file selection dialog, if shown.</param>
        /// <param name="projectType">
        /// The type of project which should be designed.
        /// Valid project types are those found in the LlProject enumeration.
        /// The NoSelect, NoName and NoNameInTitle flags are also applied.
        /// If the specified projectType is LlDynamicCriteria, the Expression editor will be visible.
        /// </param>
        /// <param name="projectFile">
        /// The project filename to be designed.
        /// </param>
        /// <param name="showFileSelect">
        /// If True a file selection dialog box is presented allowing the user to choose another project to be designed or 
        /// create a new one.
        /// </param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Design(object userData, System.Windows.Forms.IWin32Window owner, string designerTitle, LlProject projectType, string projectFile, bool showFileSelect)
        {
            // owner must not be null; its Handle is read directly.
            this.Design(userData, owner.Handle, designerTitle, projectType, projectFile, showFileSelect);
        }


        /// <summary>
        /// Loads the specified project (if that property is set), optionally saves the project
        /// afterwards and lets the user edit the layout of the specified project.
        /// </summary>
        /// <param name="userData">The object to be passed into the events.</param>
        /// <param name="windowHandle">Handle of the parent window.</param>
        /// <param name="designerTitle">The caption text of the file selection dialog, if shown.</param>
        /// <param name="projectType">
        /// The type of project which should be designed.
        /// Valid project types are those found in the LlProject enumeration.
        /// The NoSelect, NoName and NoNameInTitle flags are also applied.
        /// If the specified projectType is LlDynamicCriteria, the Expression editor will be visible.
        /// </param>
        /// <param name="projectFile">
        /// The project filename to be designed.
        /// </param>
        /// <param name="showFileSelect">
        /// If True a file selection dialog box is presented allowing the user to choose another project to be designed or 
        /// create a new one.
        /// </param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Design(object userData, IntPtr windowHandle, string designerTitle, LlProject projectType, string projectFile, bool showFileSelect)
        {
            // Resolved before AutoProjectType is replaced, because an unknown type without a file
            // name is filled in from the current AutoProjectType.
            projectType = CheckAndCorrectUnknownProjectType(projectType, projectFile);

            LlProject oldProjectType = AutoProjectType;
            // AutoProjectType holds the resolved type for the whole call. It is restored in
            // finally, also after an exception.
            AutoProjectType = projectType;
            _hasCompletedDesignerProjectLoad = false;
            try
            {
                // data assigned - headless mode
                if (DataSource != null)
                {
                    // design project
                    if (WebDesignerMode)
                    {
                        WebDesignerDesign(designerTitle, projectType, projectFile, showFileSelect);
                    }
                    else
                    {
                        AutoDesign(designerTitle, projectType, projectFile, showFileSelect);
                    }
                }

                // just variables to be used as placeholders
                else if (DefineVariables != null || DefineFields != null)
                {
                    // Without a DataSource, designing works only when DefineVariables or
                    // DefineFields handlers are attached.
                    SimpleDesign(userData, windowHandle, designerTitle, projectType, projectFile, showFileSelect);
                }

                // oops, forgot to specify?
                else
                {
                    throw new LL_NoData_Exception("Please assign a DataSource for designing. If you just want to " +
                        "design some placeholders, a simple List<T> with just one item will do.");
                }


            }
            finally
            {
                AutoProjectType = oldProjectType;
            }
        }

        /// <summary>
        /// This method takes care of simple, headless designing for design of placeholders or general reports by e.g. implementing
        /// the designer in an screen editor etc.
        /// </summary>
        /// <param name="userData">The object to be passed into the events.</param>
        /// <param name="windowHandle">Handle of the parent window.</param>
        /// <param name="designerTitle">The caption text of the file selection dialog, if shown.</param>
        /// <param name="projectType">
        /// The type of project which should be designed.
        /// Valid project types are those found in the LlProject enumeration.
        /// The NoSelect, NoName and NoNameInTitle flags are also applied.
        /// If the specified projectType is LlDynamicCriteria, the Expression editor will be visible.
        /// </param>
        /// <param name="projectFile">
        /// The project filename to be designed.
        /// </param>
        /// <param name="showFileSelect">
        /// If True a file selection dialog box is presented allowing the user to choose another project to be designed or 
        /// create a new one.
        /// </param>
        protected virtual void SimpleDesign(object userData, IntPtr windowHandle, string designerTitle, LlProject projectType, string projectFile, bool showFileSelect)
        {
            // Thrown before any collection is cleared or any option is set.
            if (IsRunningInWebApp())
            {
                throw new LL_NoWebDesigner_Exception("The Designer is not available in web applications. Make sure to deploy predefined projects or a Winforms application for design.");
            }

            // Keeps the caller's flags. The normalization below drops all of them, and only
            // NoNameInTitle is restored from this copy. Example: Label with NoSelect and
            // NoNameInTitle is designed as Label with NoNameInTitle.
            LlProject oldProjectType = projectType;
            int progressPercent = 0;
            bool isLastRecord = false;
            if (designerTitle == null)
            {
                // A null title falls back to the CategoryDesigner text.
                designerTitle = CategoryDesigner;
            }
            if (showFileSelect)
            {
                // The file dialog can replace projectFile through the ref parameter. The chosen
                // name is then reported to SaveFilename and designed.
                Core.LlSelectFileDlgTitleEx(windowHandle, designerTitle, projectType, ref projectFile);
            }

            #region show file selection dlg and define variables and fields
            if (SaveFilename != null)
            {
                OnSaveFilename(new SaveFilenameEventArgs(projectFile, false));
            }
            // change project type according to old design
            if ((projectType & LlProject.ListProjectTypeMask) == LlProject.Label)
            {
                projectType = LlProject.Label;
            }
            else if ((projectType & LlProject.ListProjectTypeMask) == LlProject.Card)
            {
                projectType = LlProject.Card;
            }
            else if ((projectType & LlProject.ListProjectTypeMask) == LlProject.List)
            {
                projectType = LlProject.List;
            }

            if ((oldProjectType & LlProject.NoNameInTitle) == LlProject.NoNameInTitle)
            {
                projectType |= LlProject.NoNameInTitle;
            }

            // Collections are cleared before the Define events, so only what the handlers define
            // now is offered in the designer.
            ChartFields.Clear();
            Variables.Clear();
            DefineElementsEventArgs elementArgs = new DefineElementsEventArgs(userData, true, progressPercent, isLastRecord, false);
            OnDefineVariables(elementArgs);
            // Fields are defined only for list projects.
            if (VerifyProjectType(projectType, LlProject.List))
            {
                Fields.Clear();
                elementArgs = new DefineElementsEventArgs(userData, true, progressPercent, isLastRecord, false);
                OnDefineFields(elementArgs);
            }
            #endregion

            // hook up printjobs in case of preview directly being used (es it is the case in the UserProjectDesigner class by default)
            object oldPreviewControl = PreviewControl;
            // Auto preview needs a DataSource that is not an IDataReader, since an IDataReader
            // reads forward only.
            bool autoPreview = AutoDesignerPreview && DataSource != null && !(DataSource is IDataReader);
            if (autoPreview == true)
            {
                PreviewControl = "LLDesignerPreview"; // Dummy is only for backwards compatibility and prevent null
                Core.LlSetOption(LlOption.DesignerPreviewParameter, 1);
                Core.LlSetOption(LlOption.DesignerExportParameter, 1);
                Core.LlSetOption(LlOption.DesignerPrintSingleThreaded, 1);
                // The handler is attached only for the LlDefineLayout call. It is removed in
                // finally together with the preview and export parameters, so later designs
                // without auto preview do not keep it.
                this.DesignerPrintJob += new evrilix.ListLabel24.DesignerPrintJobHandler(this.AutoDesignerPrintJobHandler);
            }

            try
            {
                _core.LlDefineLayout(windowHandle, designerTitle, projectType, projectFile);
            }
            finally
            {
                if (autoPreview == true)
                {
                    PreviewControl = oldPreviewControl;
                    this.DesignerPrintJob -= new evrilix.ListLabel24.DesignerPrintJobHandler(this.AutoDesignerPrintJobHandler);
                    Core.LlSetOption(LlOption.DesignerPreviewParameter, 0);
                    Core.LlSetOption(LlOption.DesignerExportParameter, 0);
                }
            }
        }

        /// <summary>
        /// Sets the export options inside Core.Options to llPrint calls
        /// </summary>
        protected void SetExportOptions(LlPrintMode printMode)
        {
            string exportTargetMode = String.Empty;

            // Export.Target becomes a print option only in Export mode. In preview modes
            // exportTargetMode stays empty, so the parameters below are set with an empty target
            // name.
            if (ExportOptions.Contains("Export.Target") && printMode == LlPrintMode.Export)
            {
                exportTargetMode = ExportOptions["Export.Target"];
                Core.LlPrintSetOptionString(LlPrintOptionString.Export, exportTargetMode);
            }

            foreach (string eachOption in ExportOptions.Keys)
            {
                string eachOptionValue = ExportOptions[eachOption];

                // Skips null values, null or empty keys, and Export.Target itself, which was
                // already applied above.
                if (eachOptionValue != null && eachOption != null && eachOption.Length > 0 && eachOption != "Export.Target")
                {
                    Core.LlXSetParameter(LlExtensionType.Export, exportTargetMode, eachOption, eachOptionValue);
                }
            }

            #region web application and console tweaks
            bool isWebOrConsole = IsRunningInWebApp();
            // Runs after the caller's options. In web and console processes, Export.Quiet becomes
            // 1 and Export.SignResult becomes 0 for every target except PRV, overriding caller
            // values.
            if (isWebOrConsole && exportTargetMode != "PRV")
            {
                Core.LlXSetParameter(LlExtensionType.Export, exportTargetMode, "Export.Quiet", "1");
            }
            if (isWebOrConsole && exportTargetMode != "PRV")
            {
                Core.LlXSetParameter(LlExtensionType.Export, exportTargetMode, "Export.SignResult", "0");
            }
            #endregion
            #region new async design, options are read from ExportPrintJobOptions
            // The async job options are applied after ExportOptions, so a key set in both ends
            // with the ExportPrintJobOptions value.
            if (Core.Options is ExportPrintJobOptions)
            {
                ExportPrintJobOptions options = (Core.Options as ExportPrintJobOptions);
                ListLabelExportOptions exportOptions = options.ExportConfiguration.ExportOptions;
                // export options
                foreach (string eachOption in exportOptions.Keys)
                {
                    string eachOptionValue = exportOptions[eachOption];

                    if (eachOptionValue != null && eachOption != null && eachOption.Length > 0 && eachOption != "Export.Target")
                    {
                        Core.LlXSetParameter(LlExtensionType.Export, exportTargetMode, eachOption, eachOptionValue);
                    }
                }
                // export target and path
                if (exportOptions.Contains("Export.CustomTarget"))
                {
                    // Export.CustomTarget, when present, wins over the ExportTarget enum value.
                    exportTargetMode = exportOptions["Export.CustomTarget"];
                }
                else
                {
                    exportTargetMode = ExportEnumHelper.GetString(options.ExportConfiguration.ExportTarget);
                }
                Core.LlPrintSetOptionString(LlPrintOptionString.Export, exportTargetMode);
                Core.LlXSetParameter(LlExtensionType.Export, exportTargetMode, "Export.Target", exportTargetMode);
                // ExportConfiguration.Path is split in two: C:\out\report.pdf gives Export.File
                // report.pdf and Export.Path C:\out.
                Core.LlXSetParameter(LlExtensionType.Export, exportTargetMode, "Export.File", Path.GetFileName(options.ExportConfiguration.Path));
                Core.LlXSetParameter(LlExtensionType.Export, exportTargetMode, "Export.Path", Path.GetDirectoryName(options.ExportConfiguration.Path));
                // Set after the options loop, so a Quiet value from the export options cannot turn
                // dialogs back on.
                Core.LlXSetParameter(LlExtensionType.Export, exportTargetMode, "Export.Quiet", "1"); // avoid further dialogs
                Core.LlXSetParameter(LlExtensionType.Export, exportTargetMode, "Export.ShowResult", options.ExportConfiguration.ShowResult ? "1" : "0");
            }
            #endregion
        }

        /// <summary>
        /// Writes the headless export to file then to stream - helper stuff for "Stream" overload
        /// </summary>
        public void Export(ExportConfiguration exportConfiguration)
        {
            try
            {
                #region input checks and corrections
                if (exportConfiguration == null)
                {
                    throw new ArgumentNullException("exportConfiguration");
                }
                if (exportConfiguration.Path == null)
                {
                    // A missing path becomes a temp file name with the extension of the export
                    // target.
                    exportConfiguration.Path = LlCore.LlGetTempFileName("export", ExportEnumHelper.GetExtensionFromExportTarget(exportConfiguration.ExportTarget), 0);
                }
                // For Xls and Xlsx the extension is forced to match the target, even on a path the
                // caller gave.
                if (exportConfiguration.ExportTarget == LlExportTarget.Xls || exportConfiguration.ExportTarget == LlExportTarget.Xlsx)
                {
                    exportConfiguration.Path = Path.ChangeExtension(exportConfiguration.Path, ExportEnumHelper.GetExtensionFromExportTarget(exportConfiguration.ExportTarget));
                }
                #endregion
                #region set options for new asynchronous print job
                ExportPrintJobOptions options = new ExportPrintJobOptions();
                options.BoxType = exportConfiguration.BoxType;
                options.Destination = LlPrintMode.Export;
                options.ExportConfiguration = exportConfiguration;
                options.ProjectFile = exportConfiguration.ProjectFile;
                options.ShowFileSelect = false;
                options.ShowPrintOptions = false;
                // SetExportOptions and the stream Print overload recognize this job by
                // Core.Options being ExportPrintJobOptions.
                Core.Options = options;
                #endregion
                #region perform printjob and generate output in file
                LlProject projectType = LlProject.Unknown;
                try
                {
                    // A LL_CfgNotFound_Exception while resolving the type falls back to
                    // AutoProjectType instead of failing the export.
                    projectType = CheckAndCorrectUnknownProjectType(exportConfiguration.ProjectType, exportConfiguration.ProjectFile);
                }
                catch (LL_CfgNotFound_Exception)
                {
                    projectType = AutoProjectType;
                }
                // A project stream takes precedence over ExportConfiguration.ProjectFile.
                if (exportConfiguration.ProjectFileStream != null)
                {
                    Print(projectType, exportConfiguration.ProjectFileStream, exportConfiguration.PrinterSettingsStream);
                }
                else
                {
                    Print(projectType);
                }
                #endregion
                #region store temp result back into stream
                // With an ExportStream, the file at Path is only an intermediate copy that is
                // copied into the stream here.
                if (exportConfiguration.ExportStream != null)
                {
                    StreamSerializationHelper.FileToStream(exportConfiguration.Path, exportConfiguration.ExportStream, true);
                }
                #endregion
            }
            finally
            {
                // reset options, also when printing failed
                Core.Options = null;
                // remove temp result file
                if (exportConfiguration != null && exportConfiguration.ExportStream != null && File.Exists(exportConfiguration.Path))
                {
                    // Deleted even when printing failed. Without an ExportStream the file at Path
                    // is the result and is kept.
                    File.Delete(exportConfiguration.Path);
                }
            }
        }

        /// <summary>
        /// Only the bits under ListProjectTypeMask are checked; flag bits outside the mask always
        /// pass through. Example: Unknown with NoSelect and an empty name, while AutoProjectType is
        /// List, gives List with NoSelect.
        /// </summary>
        private LlProject CheckAndCorrectUnknownProjectType(LlProject projectType, string projectFileOrRepoID)
        {
            LlProject projectSubType = projectType & LlProject.ListProjectTypeMask;
            if (projectSubType == LlProject.Unknown)
            {
                if (!String.IsNullOrEmpty(projectFileOrRepoID))
                {
                    // With a file name or repository ID, the sub-type is read from the project
                    // itself and merged with the caller's flags. The result of that probe goes
                    // through LLException.CheckReturn.
                    return (LlProject)((int)(projectType & ~LlProject.ListProjectTypeMask) | LLException.CheckReturn((int)Core.LlUtilsGetProjectType(projectFileOrRepoID)));
                }
                else
                {
                    // AutoProjectType is used whole, so any flags it carries are merged in as
                    // well.
                    return AutoProjectType | (projectType & ~LlProject.ListProjectTypeMask);
                }
            }
            else
            {
                return projectType;
            }
        }

        /// <summary>
        /// Triggers a print job from another thread
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public void TriggerPrint(int sessionHandle, string reportId, string exportFormat, string exportPath, string exportFile)
        {
            TriggerPrint(sessionHandle, reportId, exportFormat, exportPath, exportFile, 0);
        }

        /// <summary>
        /// Triggers a print job from another thread, flags can be CalledAsURL (allows modifying PrintJobInfos)
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public void TriggerPrint(int sessionHandle, string reportId, string exportFormat, string exportPath, string exportFile, int flags)
        {
            // Drilldown and report parameter printing are set up before the export is triggered.
            InitDrillDown();
            InitReportParameterPrinting();
            TriggeredPrintJobInfo info = new TriggeredPrintJobInfo();

            info.ExportPath = exportPath;
            info.ExportFile = exportFile;
            // Export path and file are registered under reportId before LlTriggerExport, so they
            // are in place when the job runs.
            TriggeredPrintJobInfos.Add(reportId, info);

            Core.LlTriggerExport(sessionHandle, reportId, exportFormat, flags);
        }

        /// <summary>
        /// Loads the specified project (if that property is set), optionally saves the project afterwards
        /// and lets the user print the loaded project.
        /// </summary>
        /// <param name="printerName">
        /// The name of the printer where headless printing should print to.
        /// </param>
        public void Print(string printerName)
        {
            // The printer name is set on Core for the print that follows; this overload does not
            // clear it afterwards.
            Core.FixedPrinterName = printerName;
            this.Print();
        }

        /// <summary>
        /// Loads the specified project, optionally saves the project afterwards
        /// and lets the user print the loaded project.
        /// </summary>
        /// <param name="printerName">The name of the printer where headless printing should print to.</param>
        /// <param name="projectType">
        /// The type of project which should be printed.
        /// Valid project types are those found in the LlProject enumeration.
        /// The NoSelect, NoName and NoNameInTitle flags are also applied.
        /// If the specified projectType is LlDynamicCriteria, the Expression editor will be visible.
        /// </param>
        public void Print(string printerName, LlProject projectType)
        {
            Core.FixedPrinterName = printerName;
            this.Print(projectType);
        }

        /// <summary>
        /// Loads the specified project, optionally saves the project afterwards
        /// and lets the user print the loaded project.
        /// </summary>
        /// <param name="printerName">The name of the printer where headless printing should print to.</param>
        /// <param name="projectType">
        /// The type of project which should be printed.
        /// Valid project types are those found in the LlProject enumeration.
        /// The NoSelect, NoName and NoNameInTitle flags are also applied.
        /// If the specified projectType is LlDynamicCriteria, the Expression editor will be visible.
        /// </param>
        /// <param name="projectFile">
        /// The project filename to be printed.
        /// </param>
        public void Print(string printerName, LlProject projectType, string projectFile)
        {
            Core.FixedPrinterName = printerName;
            this.Print(projectType, projectFile);
        }

        /// <summary>
        /// Loads the specified project (if that property is set), optionally saves the project afterwards
        /// and lets the user print the loaded project.
        /// </summary>
        public void Print()
        {
            // data assigned - headless mode
            if (DataSource != null)
            {
                this.Print(AutoProjectType);
            }

            // use standard project
            else
            {
                this.Print(LlProject.List);
            }
        }

        /// <summary>
        /// Loads the specified project (if that property is set), optionally saves the project afterwards
        /// and lets the user print the loaded project.
        /// </summary>
        /// <param name="projectType">
        /// The type of project which should be printed.
        /// Valid project types are those found in the LlProject enumeration.
        /// The NoSelect, NoName and NoNameInTitle flags are also applied.
        /// If the specified projectType is LlDynamicCriteria, the Expression editor will be visible.
        /// </param>
        public void Print(LlProject projectType)
        {
            // data assigned - headless mode
            if (DataSource != null)
            {
                // AutoProjectStream takes precedence over AutoProjectFile when both are set.
                if (AutoProjectStream == null)
                {
                    this.Print(projectType, AutoProjectFile, AutoShowSelectFile);
                }
                else
                {
                    Print(projectType, AutoProjectStream);
                }
            }

            // use standard project
            else
            {
                // Without data the file dialog opens with no preset file.
                this.Print(projectType, string.Empty, true);
            }
        }

        /// <summary>
        /// Loads the specified project (if that property is set), optionally saves the project afterwards
        /// and lets the user print the loaded project.
        /// </summary>
        /// <param name="projectType">
        /// The type of project which should be printed.
        /// Valid project types are those found in the LlProject enumeration.
        /// The NoSelect, NoName and NoNameInTitle flags are also applied.
        /// If the specified projectType is LlDynamicCriteria, the Expression editor will be visible.
        /// </param>
        /// <param name="projectFileStream">
        /// The project filestream to be printed.
        /// </param>
        public void Print(LlProject projectType, Stream projectFileStream)
        {
            this.Print(projectType, projectFileStream, null);
        }

        /// <summary>
        /// Loads the specified project (if that property is set), optionally saves the project afterwards
        /// and lets the user print the loaded project.
        /// </summary>
        /// <param name="projectType">
        /// The type of project which should be printed.
        /// Valid project types are those found in the LlProject enumeration.
        /// The NoSelect, NoName and NoNameInTitle flags are also applied.
        /// If the specified projectType is LlDynamicCriteria, the Expression editor will be visible.
        /// </param>
        /// <param name="projectStream">
        /// The project filestream to be printed.
        /// </param>
        /// <param name="printerSettingsStream">
        /// The stream containing the printer settings to be loaded (Null allowed)
        /// </param>
        public void Print(LlProject projectType, Stream projectStream, Stream printerSettingsStream)
        {
            if (projectStream == null)
            {
                throw new ArgumentNullException("projectStream");
            }

            string newPrinterSettingsFile = "";
            string newProjectFile = StreamSerializationHelper.StreamToFile(projectStream, "llstream",
                FileExtensions.GetFileExtension(projectType, LlFileType.Project), true);
            if (printerSettingsStream != null)
            {
                newPrinterSettingsFile = StreamSerializationHelper.StreamToFile(printerSettingsStream, newProjectFile,
                    FileExtensions.GetFileExtension(projectType, LlFileType.PrinterSettings), false);
            }

            try
            {
                // strange - try this solution from GetProjectType - designer
                // seems that headless needs that config as well
                if (Core.Options is ExportPrintJobOptions)
                {
                    // For a job started by Export, the options point at the temp copy, which is
                    // the file actually printed, not ExportConfiguration.ProjectFile.
                    Core.Options.ProjectFile = newProjectFile;
                }
                this.Print(projectType, newProjectFile, false);
            }
            finally
            {
                // Only printer settings are copied back; the project stream is not written to.
                if (!string.IsNullOrEmpty(newPrinterSettingsFile))
                {
                    StreamSerializationHelper.FileToStream(newPrinterSettingsFile, printerSettingsStream, false);
                }
                string basefilepath = Path.ChangeExtension(newProjectFile, "*");
                foreach (string file in Directory.GetFiles(Path.GetDirectoryName(basefilepath), Path.GetFileName(basefilepath)))
                {
                    // Files are queued in _filesToDelete instead of being deleted here. The lock
                    // guards the shared list, and the Contains check keeps each path in it once.
                    lock (_filesToDelete)
                    {
                        if (File.Exists(file) && string.Compare(Path.GetExtension(file), ".ll", true) != 0 && !_filesToDelete.Contains(file))
                        {
                            _filesToDelete.Add(file); // fixes streams and retries!
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the specified project (if that property is set), optionally saves the project afterwards
        /// and lets the user print the loaded project.
        /// </summary>
        /// <param name="projectType">
        /// The type of project which should be printed.
        /// Valid project types are those found in the LlProject enumeration.
        /// The NoSelect, NoName and NoNameInTitle flags are also applied.
        /// If the specified projectType is LlDynamicCriteria, the Expression editor will be visible.
        /// </param>
        /// <param name="projectFile">
        /// The project filename to be printed.
        /// </param>
        public void Print(LlProject projectType, string projectFile)
        {
            // data assigned - headless mode
            if (DataSource != null)
            {
                this.Print(projectType, projectFile, AutoShowSelectFile);
            }

            // use standard project
            else
            {
                this.Print(projectType, projectFile, false);
            }
        }

        /// <summary>
        /// Loads the specified project (if that property is set), optionally saves the project afterwards
        /// and lets the user print the loaded project.
        /// </summary>
        /// <param name="projectType">
        /// The type of project which should be printed.
        /// Valid project types are those found in the LlProject enumeration.
        /// The NoSelect, NoName and NoNameInTitle flags are also applied.
        /// If the specified projectType is LlDynamicCriteria, the Expression editor will be visible.
        /// </param>
        /// <param name="projectFile">
        /// The project filename to be printed.
        /// </param>
        /// <param name="showFileSelect">
        /// If True a file selection dialog box is presented allowing the user to choose another project to be printed.
        /// </param>
        public void Print(LlProject projectType, string projectFile, bool showFileSelect)
        {
            // data assigned - headless mode
            if (DataSource != null)
            {
                this.Print(projectType, projectFile, showFileSelect, AutoDestination);
            }

            // use standard project
            else
            {
                // Without a DataSource the print mode defaults to Export.
                this.Print(projectType, projectFile, showFileSelect, LlPrintMode.Export);
            }
        }

        /// <summary>
        /// Loads the specified project (if that property is set), optionally saves the project afterwards
        /// and lets the user print the loaded project.
        /// </summary>
        /// <param name="projectType">
        /// The type of project which should be printed.
        /// Valid project types are those found in the LlProject enumeration.
        /// The NoSelect, NoName and NoNameInTitle flags are also applied.
        /// If the specified projectType is LlDynamicCriteria, the Expression editor will be visible.
        /// </param>
        /// <param name="projectFile">
        /// The project filename to be printed.
        /// </param>
        /// <param name="showFileSelect">
        /// If True a file selection dialog box is presented allowing the user to choose another project to be printed.
        /// </param>
        /// <param name="printMode">
        /// If the deal printing parameters are right, this determines the type of printing process (e.g. preview or to destination).
        /// </param>
        public void Print(LlProject projectType, string projectFile, bool showFileSelect, LlPrintMode printMode)
        {
            // data assigned - headless mode
            if (DataSource != null)
            {
                // Headless mode takes box type, title and options dialog from the Auto properties.
                // Otherwise the defaults are a Normalwait box, an empty title and a shown options
                // dialog.
                this.Print(null, projectType, projectFile, showFileSelect, printMode, AutoBoxType, Core.GetActiveWindow(), AutoDialogTitle, AutoShowPrintOptions, Core.TempPath);
            }

            // use standard project
            else
            {
                this.Print(null, projectType, projectFile, showFileSelect, printMode, LlBoxType.Normalwait, Core.GetActiveWindow(), string.Empty, true, Core.TempPath);
            }
        }

        /// <summary>
        /// Loads the specified project (if that property is set), optionally saves the project afterwards
        /// and lets the user print the loaded project.
        /// </summary>
        /// <param name="userData">The object to be passed into the events.</param>
        /// <param name="projectType">
        /// The type of project which should be printed.
        /// Valid project types are those found in the LlProject enumeration.
        /// The NoSelect, NoName and NoNameInTitle flags are also applied.
        /// If the specified projectType is LlDynamicCriteria, the Expression editor will be visible.
        /// </param>
        /// <param name="projectFile">
        /// The project filename to be printed.
        /// </param>
        /// <param name="showFileSelect">
        /// If True a file selection dialog box is presented allowing the user to choose another project to be printed.
        /// </param>
        /// <param name="printMode">
        /// If the deal printing parameters are right, this determines the type of printing process (e.g. preview or to destination).
        /// </param>
        /// <param name="boxType">
        /// The style of the information box presented to the user.
        /// </param>
        /// <param name="owner">Handle of the parent window.</param>
        /// <param name="dialogTitle">The caption text of the File select dialog, if shown.</param>
        /// <param name="showPrintOptions">
        /// If True the user is alloed to select options (e.g. selecting a printer, print range, number of copies) dirctly from a modal dialog.
        /// If False confirmation prompts and the destination selection dialog is hidden.
        /// </param>
        /// <param name="tempPath">
        /// The path to be used as a temporary path.
        /// </param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Print(object userData, LlProject projectType, string projectFile, bool showFileSelect, LlPrintMode printMode, LlBoxType boxType,
            System.Windows.Forms.IWin32Window owner, string dialogTitle, bool showPrintOptions, string tempPath)
        {
            // owner must not be null; its Handle is read directly.
            this.Print(userData, projectType, projectFile, showFileSelect, printMode, boxType, owner.Handle, dialogTitle, showPrintOptions, tempPath);
        }

        /// <summary>
        /// Loads the specified project (if that property is set), optionally saves the project afterwards
        /// and lets the user print the loaded project.
        /// </summary>
        /// <param name="projectType">
        /// The type of project which should be printed.
        /// Valid project types are those found in the LlProject enumeration.
        /// The NoSelect, NoName and NoNameInTitle flags are also applied.
        /// If the specified projectType is LlDynamicCriteria, the Expression editor will be visible.
        /// </param>
        /// <param name="projectFile">
        /// The project filename to be printed.
        /// </param>
        /// <param name="showFileSelect">
        /// If True a file selection dialog box is presented allowing the user to choose another project to be printed.
        /// </param>
        /// <param name="printMode">
        /// If the deal printing parameters are right, this determines the type of printing process (e.g. preview or to destination).
        /// </param>
        /// <param name="boxType">
        /// The style of the information box presented to the user.
        /// </param>
        /// <param name="dialogTitle">The caption text of the File select dialog, if shown.</param>
        /// <param name="showPrintOptions">
        /// If True the user is alloed to select options (e.g. selecting a printer, print range, number of copies) dirctly from a modal dialog.
        /// If False confirmation prompts and the destination selection dialog is hidden.
        /// </param>
        /// <param name="tempPath">The path to be used as a temporary path.</param>
        public void Print(LlProject projectType, string projectFile, bool showFileSelect, LlPrintMode printMode, LlBoxType boxType,
            string dialogTitle, bool showPrintOptions, string tempPath)
        {
            this.Print(null, projectType, projectFile, showFileSelect, printMode, boxType, Core.GetActiveWindow(), dialogTitle, showPrintOptions, tempPath);
        }

        /// <summary>
        /// Loads the specified project (if that property is set), optionally saves the project afterwards
        /// and lets the user print the loaded project.
        /// </summary>
        /// <param name="userData">The object to be passed into the events.</param>
        /// <param name="projectType">
        /// The type of project which should be printed.
        /// Valid project types are those found in the LlProject enumeration.
        /// The NoSelect, NoName and NoNameInTitle flags are also applied.
        /// If the specified projectType is LlDynamicCriteria, the Expression editor will be visible.
        /// </param>
        /// <param name="projectFile">
        /// The project filename to be printed.
        /// </param>
        /// <param name="showFileSelect">
        /// If True a file selection dialog box is presented allowing the user to choose another project to be printed.
        /// </param>
        /// <param name="printMode">
        /// If the deal printing parameters are right, this determines the type of printing process (e.g. preview or to destination).
        /// </param>
        /// <param name="boxType">
        /// The style of the information box presented to the user.
        /// </param>
        /// <param name="windowHandle">Handle of the parent window.</param>
        /// <param name="dialogTitle">The caption text of the File select dialog, if shown.</param>
        /// <param name="showPrintOptions">
        /// If True the user is alloed to select options (e.g. selecting a printer, print range, number of copies) dirctly from a modal dialog.
        /// If False confirmation prompts and the destination selection dialog is hidden.
        /// </param>
        /// <param name="tempPath">The path to be used as a temporary path.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Print(object userData, LlProject projectType, string projectFile, bool showFileSelect, LlPrintMode printMode, LlBoxType boxType,
            System.IntPtr windowHandle, string dialogTitle, bool showPrintOptions, string tempPath)
        {
            LlProject oldProjectType = AutoProjectType;
            // The corrected type is passed on and held in AutoProjectType, which is restored in
            // finally.
            projectType = CheckAndCorrectUnknownProjectType(projectType, projectFile);
            AutoProjectType = projectType;
            try
            {
                // data assigned - headless mode
                if (DataSource != null)
                {
                    AutoPrint(projectType, projectFile, showFileSelect, printMode, boxType, dialogTitle, showPrintOptions, tempPath);
                }

                // just variables to be used as placeholders
                else if (DefineVariables != null || DefineFields != null)
                {
                    this.SimplePrint(userData, projectType, projectFile, showFileSelect, printMode, boxType,
                        windowHandle, dialogTitle, showPrintOptions, tempPath);
                }

                // oops, forgot to specify?
                else
                {
                    throw new LL_NoData_Exception("Please assign a DataSource for printing. If you just want to " +
                        "print some placeholders, a simple List<T> with just one item will do.");
                }
            }
            finally
            {
                AutoProjectType = oldProjectType;
            }
        }

        /// <summary>
        /// Simple printing method used when only manual placeholders or some sample data is used
        /// </summary>
        /// <param name="userData">The object to be passed into the events.</param>
        /// <param name="projectType">
        /// The type of project which should be printed.
        /// Valid project types are those found in the LlProject enumeration.
        /// The NoSelect, NoName and NoNameInTitle flags are also applied.
        /// If the specified projectType is LlDynamicCriteria, the Expression editor will be visible.
        /// </param>
        /// <param name="projectFile">
        /// The project filename to be printed.
        /// </param>
        /// <param name="showFileSelect">
        /// If True a file selection dialog box is presented allowing the user to choose another project to be printed.
        /// </param>
        /// <param name="printMode">
        /// If the deal printing parameters are right, this determines the type of printing process (e.g. preview or to destination).
        /// </param>
        /// <param name="boxType">
        /// The style of the information box presented to the user.
        /// </param>
        /// <param name="windowHandle">Handle of the parent window.</param>
        /// <param name="dialogTitle">The caption text of the File select dialog, if shown.</param>
        /// <param name="showPrintOptions">
        /// If True the user is alloed to select options (e.g. selecting a printer, print range, number of copies) dirctly from a modal dialog.
        /// If False confirmation prompts and the destination selection dialog is hidden.
        /// </param>
        /// <param name="tempPath">The path to be used as a temporary path.</param>
        protected virtual void SimplePrint(object userData, LlProject projectType, string projectFile, bool showFileSelect, LlPrintMode printMode, LlBoxType boxType,
            System.IntPtr windowHandle, string dialogTitle, bool showPrintOptions, string tempPath)
        {
            bool isPageFull = false;
            bool oldIncPreview = this.IncrementalPreview;
            bool resetProjectState = false;
            int progressPercent = 0;
            bool isLastRecord = false;
            // Starts from the requested print mode. The options dialog below may replace it.
            bool showPreview = printMode == LlPrintMode.Preview;
            bool isLabel = (projectType & LlProject.ListProjectTypeMask) == LlProject.Label ||
                (projectType & LlProject.ListProjectTypeMask) == LlProject.Card;
            int recordCount = 0;

            #region change project type according to old design
            // Normalizing to the bare sub-type drops every flag bit, so the extension switch below
            // sees only List, Label or Card. Other types reach its default branch only when the
            // file name has no extension.
            if ((projectType & LlProject.ListProjectTypeMask) == LlProject.Label)
            {
                projectType = LlProject.Label;
            }
            else if ((projectType & LlProject.ListProjectTypeMask) == LlProject.Card)
            {
                projectType = LlProject.Card;
            }
            else if ((projectType & LlProject.ListProjectTypeMask) == LlProject.List)
            {
                projectType = LlProject.List;
            }
            #endregion

            #region determine project file extension
            // A name without extension gets the extension of its project type appended. For
            // example, "invoice" for a list project becomes "invoice." followed by the list
            // project extension.
            if (string.IsNullOrEmpty(Path.GetExtension(projectFile)))
            {
                switch (projectType)
                {
                    case LlProject.List:
                        projectFile = string.Format("{0}.{1}", projectFile, FileExtensions.GetFileExtension(LlProject.List, LlFileType.Project));
                        break;
                    case LlProject.Label:
                        projectFile = string.Format("{0}.{1}", projectFile, FileExtensions.GetFileExtension(LlProject.Label, LlFileType.Project));
                        break;
                    case LlProject.Card:
                        projectFile = string.Format("{0}.{1}", projectFile, FileExtensions.GetFileExtension(LlProject.Card, LlFileType.Project));
                        break;
                    default:
                        throw new LL_No_Project_Exception(string.Format("Unknown project type to get extension ({0})!", projectType.ToString()));

                }
            }
            #endregion

            #region show file selection dlg and define variables and fields
            // The file dialog is never shown in web apps, even when showFileSelect is true.
            if (showFileSelect && !IsRunningInWebApp())
            {
                Core.LlSelectFileDlgTitleEx(windowHandle, dialogTitle, projectType, ref projectFile);
            }

            if (SaveFilename != null)
            {
                OnSaveFilename(new SaveFilenameEventArgs(projectFile, false));
            }

            // fix up file name for Print Job JS info
            Core.FileNamePendingPrint = projectFile;

            ChartFields.Clear();
            Variables.Clear();
            DefineElementsEventArgs elementArgs = new DefineElementsEventArgs(userData, true, progressPercent, isLastRecord, false);
            OnDefineVariables(elementArgs);
            // The progress value reported by one Define event is handed to the next, so handlers
            // continue from it rather than from 0.
            progressPercent = elementArgs.ProgressPercent;
            // Label and card projects get no field definitions; their data comes from
            // DefineVariables alone.
            if (!isLabel)
            {
                Fields.Clear();
                elementArgs = new DefineElementsEventArgs(userData, true, progressPercent, isLastRecord, false);
                OnDefineFields(elementArgs);
                progressPercent = elementArgs.ProgressPercent;
            }
            #endregion
            #region validity check
            // Checked after the file dialog, which may still have supplied the name.
            if (IsRunningInWebApp() && string.IsNullOrEmpty(projectFile))
            {
                throw new LL_CfgNotFound_Exception("Make sure to set the AutoProjectFile property to the project of your choice!");
            }
            #endregion
            #region begin print job
            LlBoxType llPrintWithBoxStartBoxType = boxType;
            // Web apps get no progress box, whatever boxType was requested.
            if (IsRunningInWebApp())
            {
                llPrintWithBoxStartBoxType = LlBoxType.None;
            }
            Core.LlPrintWithBoxStart(projectType, projectFile, printMode, llPrintWithBoxStartBoxType, windowHandle, dialogTitle);

            int labelCopies = 1;
            #region export.target message overring
            // Thrown only in web apps on the path without ExportPrintJobOptions, when exporting
            // with neither ExportOptions entries nor a DefinePrintOptions handler that could
            // supply a target. The print job has already been started at this point and is ended.
            if (!(Core.Options is ExportPrintJobOptions) && IsRunningInWebApp() && printMode == LlPrintMode.Export && ExportOptions.Count == 0 && DefinePrintOptions == null)
            {
                Core.LlPrintAbort();
                throw new LL_NoDestination_Exception("No destination error - make sure to add \"Export.File\", \"Export.Target\" and \"Export.Path\" to the ExportOptions enumeration!");
            }
            #endregion
            // DefinePrintOptions is raised before SetExportOptions, so its handlers can still add
            // ExportOptions entries that reach the export.
            OnDefinePrintOptions(EventArgs.Empty);
            if (printMode == LlPrintMode.Export || printMode == LlPrintMode.Preview || printMode == LlPrintMode.PreviewControl)
            {
                SetExportOptions(printMode);
            }
            // The preview file name is read while the job is open and used after LlPrintEnd to
            // find the result to display.
            string previewFile = Core.LlGetOptionString(LlOptionString.PreviewFileName);
            // For labels and cards the requested copy count is kept in labelCopies and the job
            // prints a single copy. The loop below then prints each record labelCopies times.
            // Example: Copies 3 gives job copies 1 and three LlPrint rounds per record.
            if (isLabel)
            {
                labelCopies = Core.LlPrintGetOption(LlPrintOption.Copies);
                if (!showPrintOptions)
                {
                    Core.LlPrintSetOption(LlPrintOption.Copies, 1);
                }
            }

            if (showPrintOptions && !IsRunningInWebApp())
            {
                if (isLabel)
                {
                    // The saved count is put back before the options dialog, so the user edits the
                    // original copy count and not the 1 set above.
                    Core.LlPrintSetOption(LlPrintOption.Copies, labelCopies);
                }
                else
                {
                    Core.LlPrintSetOption(LlPrintOption.Dialog_OnlyPrinterCopies, 1);
                }
                Core.LlPrintOptionsDialog(windowHandle, dialogTitle);

                // The destination chosen in the dialog decides whether the result is displayed as
                // a preview at the end. In PreviewControl mode the initial value is kept.
                if (printMode != LlPrintMode.PreviewControl)
                {
                    showPreview = Core.LlPrintGetOption(LlPrintOption.Dialog_Destination) == (int)LlPrintDialogDestination.Preview;
                }

                if (isLabel)
                {
                    // After the dialog the user's count is again taken over for repetition in
                    // software. With UseHardwareCopiesForLabels the copies are left to the printer
                    // and each record is printed once.
                    if (!UseHardwareCopiesForLabels)
                    {
                        labelCopies = Core.LlPrintGetOption(LlPrintOption.Copies);
                        Core.LlPrintSetOption(LlPrintOption.Copies, 1);
                    }
                    else
                    {
                        labelCopies = 1;
                    }
                }
                else
                {
                    // A printer that reports no copy support gets a job with one copy.
                    if (Core.LlPrintGetOption(LlPrintOption.Copies_Supported) == 0)
                    {
                        Core.LlPrintSetOption(LlPrintOption.Copies, 1);
                    }
                }
            }

            string printerName = string.Empty;
            string printerPort = string.Empty;
            // The printer info text becomes the first progress box text.
            Core.LlPrintGetPrinterInfo(ref printerName, ref printerPort);
            string orgText = printerName;

            // we print to screen, so we have to fix up temp path
            if (showPreview || printMode == LlPrintMode.PreviewControl)
            {
                // Screen output goes to tempPath when the result is previewed.
                Core.LlPreviewSetTempPath(tempPath);
            }
            #endregion
            #region Form print job with records
            if (isLabel)
            {
                // Each pass prints one label or card record. The loop always runs at least once
                // and ends only when a DefineVariables handler sets IsLastRecord, so a handler
                // that never sets it keeps the job running.
                while (!isLastRecord)
                {
                    elementArgs = new DefineElementsEventArgs(userData, false, progressPercent, isLastRecord, false);
                    OnDefineVariables(elementArgs);

                    recordCount++;

                    progressPercent = elementArgs.ProgressPercent;
                    isLastRecord = elementArgs.IsLastRecord;

                    // 100-0: if a not updated user puts in a number uodside of range...
                    if (progressPercent < 0)
                        progressPercent = 0;
                    if (progressPercent > 100)
                        progressPercent = 100;

                    if (NotifyProgress != null)
                    {
                        // orgText is passed by reference, so a NotifyProgress handler can change
                        // the box text used from then on.
                        NotifyProgressEventArgs args = new NotifyProgressEventArgs(ref orgText, progressPercent, NotifyProgressEventType.PrintProgress);
                        OnNotifyProgress(args);
                    }
                    Core.LlPrintSetBoxText(orgText, progressPercent);

                    // Outputs the record once per copy; with labelCopies 3 the record is printed
                    // three times.
                    for (int i = labelCopies; i > 0; i--)
                    {
                        // LlPrint is called again until it returns true; a call that keeps
                        // returning false blocks here.
                        do
                        {
                        }
                        while (Core.LlPrint() == false);
                    }
                }
            }
            else
            {
                bool repeatRecord = false;
                // Runs while records remain, or for one more page when the last record is waiting
                // for a repeat. Example: the final record overflows the page, so repeatRecord and
                // isLastRecord are both true and one more pass opens a page to print it.
                while ((repeatRecord && isLastRecord && !isPageFull) || (!isLastRecord && !isPageFull))
                {
                    elementArgs = new DefineElementsEventArgs(userData, false, progressPercent, isLastRecord, false);
                    OnDefineVariables(elementArgs);

                    progressPercent = elementArgs.ProgressPercent;
                    isLastRecord = elementArgs.IsLastRecord;

                    isPageFull = false;

                    try
                    {
                        do
                        {
                        }
                        while (Core.LlPrint() == false);
                    }
                    catch (LL_CannotCreateTempFile_Exception)
                    {
                        // A temp file failure while printing is rethrown with a message about
                        // rights on the export path. The original exception is not attached.
                        throw new LL_CannotCreateTempFile_Exception("No sufficient rights to create a file. When printing to export, make sure you have assigned sufficient rights to Export.Path and Export.File");
                    }
                    // Once the page index passes the last page to print, no more records are
                    // fetched. In PreviewControl mode the job is also aborted before leaving.
                    if (Core.LlPrintGetOption(LlPrintOption.PageIndex) > Core.LlPrintGetOption(LlPrintOption.LastPage))
                    {
                        // Reached an empty page in a preview-only printjob: Abort printjob immediately and don't interate through remaining elements.
                        // (e.g. LlPrintGetRandomPage())
                        if (Core != null && AutoDestination == LlPrintMode.PreviewControl)
                        {
                            Core.LlPrintAbort();
                            break;
                        }
                        break;
                    }

                    // Inner loop feeding one record per pass. It ends when the data ends or a
                    // record does not fit. In the second case control goes back to the outer loop,
                    // which starts a new page with fresh variables before the same record is tried
                    // again.
                    while ((repeatRecord && isLastRecord && !isPageFull) || (!isLastRecord && !isPageFull))
                    {
                        // On a repeat pass DefineFields is not raised again. The fields still hold
                        // the record that did not fit, so that record is printed on the new page
                        // instead of being skipped.
                        if (!repeatRecord)
                        {
                            elementArgs = new DefineElementsEventArgs(userData, false, progressPercent, isLastRecord, resetProjectState);
                            OnDefineFields(elementArgs);

                            recordCount++;

                            progressPercent = elementArgs.ProgressPercent;
                            isLastRecord = elementArgs.IsLastRecord;
                            resetProjectState = elementArgs.ResetProjectState;
                        }

                        // 100-0: if a not updated user puts in a number uodside of range...
                        if (progressPercent < 0)
                            progressPercent = 0;
                        if (progressPercent > 100)
                            progressPercent = 100;

                        if (NotifyProgress != null)
                        {
                            NotifyProgressEventArgs args = new NotifyProgressEventArgs(ref orgText, progressPercent, NotifyProgressEventType.PrintProgress);
                            OnNotifyProgress(args);
                        }
                        Core.LlPrintSetBoxText(orgText, progressPercent);

                        // isPageFull is true only when LlPrintFields returns NeedData. It is
                        // cleared again before the inner loop is left, so the outer condition does
                        // not stop on it.
                        isPageFull = Core.LlPrintFields() == (int)LlPrintFieldsReturnCode.NeedData;
                        if (!repeatRecord)
                        {
                            try
                            {
                                // Chart rows are declared once per record, not again on a repeat.
                                // A ListLabelException from the declaration does not stop the job.
                                if (UseChartFields)
                                {
                                    Core.LlPrintDeclareChartRow(LlDeclareChartRow.ForObjects);
                                }
                            }
                            catch (ListLabelException)
                            {
                                // continue
                            }
                        }
                        if (isPageFull == true)
                        {
                            // page is full: start a new page and print the same record again
                            repeatRecord = true;
                            isPageFull = false;
                            break;
                        }
                        repeatRecord = false;
                        // A handler that sets ResetProjectState makes the job close the current
                        // field output, reset the project, redefine variables and restart the page
                        // before the next record. This is skipped after the last record, where the
                        // closing LlPrintFieldsEnd below takes over.
                        if (resetProjectState == true && isLastRecord == false)
                        {
                            do
                            {
                            }
                            while (Core.LlPrintFieldsEnd() == (int)LlPrintFieldsReturnCode.NeedData);
                            Core.LlPrintResetProjectState();
                            elementArgs = new DefineElementsEventArgs(userData, false, progressPercent, isLastRecord, false);
                            OnDefineVariables(elementArgs);
                            do
                            {
                            }
                            while (Core.LlPrint() == false);
                            resetProjectState = false;
                        }
                    }
                }

                // LlPrintFieldsEnd is repeated as long as it reports NeedData, so output after the
                // last record can span further pages before the job ends.
                do
                {
                }
                while (Core.LlPrintFieldsEnd() == (int)LlPrintFieldsReturnCode.NeedData);
            }
            #endregion
            #region end print job and show result
            Core.LlPrintEnd();

            // With no preview name configured, the project path with extension .ll is used. With a
            // temp path only the file name is kept. Example: C:\rep\a.lst with temp path C:\tmp
            // gives C:\tmp\a.ll.
            if (string.IsNullOrEmpty(previewFile))
            {
                previewFile = Path.ChangeExtension(projectFile, ".ll");
            }
            if (!String.IsNullOrEmpty(tempPath))
            {
                string filename = Path.GetFileName(previewFile);
                previewFile = Path.Combine(tempPath, filename);
            }
            if (showPreview == true)
            {
                // The preview files are deleted as soon as the display call returns.
                Core.LlPreviewDisplay(previewFile, string.Empty, windowHandle);
                Core.LlPreviewDeleteFiles(previewFile, string.Empty);
            }
            if (printMode == LlPrintMode.PreviewControl && PreviewControl == null) // restore value
            {
                IncrementalPreview = oldIncPreview;
            }
            #endregion
        }

        /// <summary>
        /// Evaluates the value of an expression, valid functions are the same as in labels and cards
        /// </summary>
        /// <returns>An object representing the expression's value</returns>
        public object EvaluateExpression(string expression, bool includeFields)
        {
            // UpdateLLXBase and RemoveLLXBase bracket parse and evaluation. The finally block
            // removes it again even when parsing fails.
            UpdateLLXBase(false);
            try
            {
                // A zero handle means parsing failed; the error text then comes from LlExprError.
                IntPtr exprHandle = Core.LlExprParse(expression, includeFields);
                if (exprHandle != IntPtr.Zero)
                {
                    object result = Core.LlExprEvaluateVar(exprHandle);
                    // The handle is freed here, so the caller gets only the value.
                    Core.LlExprFree(exprHandle);
                    return result;
                }
                throw new LL_Expression_Exception(Core.LlExprError());
            }
            finally
            {
                RemoveLLXBase(false);
            }
        }

        /// <summary>
        /// Evaluates the value of an expression, valid functions are the same as in labels and cards
        /// </summary>
        /// <returns>An object representing the expression's value</returns>
        internal object EvaluateExpression(string expression, bool includeFields, out IntPtr expressionHandle)
        {
            UpdateLLXBase(false);
            try
            {
                IntPtr exprHandle = Core.LlExprParse(expression, includeFields);
                if (exprHandle != IntPtr.Zero)
                {
                    object result = Core.LlExprEvaluateVar(exprHandle);
                    // Unlike the public overload, the handle is not freed. The caller owns it and
                    // must release it with LlExprFree. expressionHandle is set only when a value
                    // is returned.
                    expressionHandle = exprHandle;
                    return result;
                }
                throw new LL_Expression_Exception(String.Format("Expression invalid: \"{0}\"", Core.LlExprError()));
            }
            finally
            {
                RemoveLLXBase(false);
            }
        }

        /// <summary>
        /// Gets or sets the ListLabelPreviewControl.
        /// </summary>
        [
        Description("Gets or sets the ListLabelPreviewControl."),
        LlCategory("Print")
        ]
        internal object PreviewControl { get { return null; } set { } }
    }
}
