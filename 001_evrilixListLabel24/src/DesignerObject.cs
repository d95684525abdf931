/*
 * Exposes a managed component as a List & Label designer object that the engine drives through the
 * IDesignerObject and IPropertyEnumeration interfaces, turning most engine calls into .NET events
 * for user code. SetLLJob stores the job handle used for LlGetOption queries,
 * SetOption/GetOption/SetOptionString exchange numeric and string options, and
 * SetParameters/GetParameters load and save the ObjectProperties dictionary through a
 * binary-formatted engine stream. Show, GetVarSizeInfo, Edit and FirstCreation raise the draw,
 * height, edit and create events, and the private PrintFinished flag ties Show, GetVarSizeInfo and
 * the print-state queries together until a reset clears it. Clones are recorded per managed thread
 * in the original's _clones dictionary so that DisposeAllClonesForCurrentThread can dispose them
 * later. The event-args classes wrap device contexts and window handles in Graphics and
 * IWin32Window objects and dispose them once the handler returns.
 */
namespace evrilix.ListLabel24
{
    using evrilix.ListLabel24.DesignerExtensions;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Linq;
    using System.Reflection;
    using System.Runtime;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;

    [CLSCompliant(true), ComVisible(true)]
    [DefaultProperty("ObjectName"), DefaultEvent("DrawDesignerObject")]
    [DebuggerDisplay("Custom List & Label Object ( {ObjectName} )")]
    [ToolboxItem(false), ToolboxBitmap(typeof(resfinder), "evrilix.ListLabel24.ListLabel.bmp"), DesignTimeVisible(true)]
    public class DesignerObject : System.ComponentModel.Component, IDesignerObject, IPropertyEnumeration
    {
        #region Members

        /// <summary>
        /// HRESULTs returned to the engine: E_NOTIMPL from the interface methods this class leaves
        /// unimplemented, and E_FAIL when creation is cancelled, parameters cannot be loaded or a
        /// string option is unknown.
        /// </summary>
        private const int E_NOTIMPL = unchecked((int)0x80004001);
        private const int E_FAIL = unchecked((int)0x80004005);

        /// <summary>
        /// Option id passed to LlGetOption by UnitSystem to read the running job's unit system.
        /// </summary>
        private const int LlOptionUnits = (int)LlOption.Units;
        /// <summary>
        /// GetVarSizeInfo asks the engine for this option and requests scaled drawing when the
        /// returned value is 2 or more.
        /// </summary>
        private const int LlOptionPreviewMagnification = 16;

        /// <summary>
        /// Show treats nDestination values below this as design mode and values at or above it as
        /// printing; printing also switches on scaling in the Graphics it builds.
        /// </summary>
        private const int FirstPrintDestination = 2;

        /// <summary>
        /// Receiving this option id through SetOption raises InitializationFinished; the value
        /// passed with it is ignored.
        /// </summary>
        private const int ObjectOptionDesignerObjectInitialized = 100;

        /// <summary>
        /// Option ids that GetOption answers with fixed values or with values derived from this
        /// object's properties.
        /// </summary>
        private const int ObjectOptionDisableSetFocus = 4;
        private const int ObjectOptionLLViewerIsControlledByDesignerObject = 14;
        private const int ObjectOptionAllowPageBreak = 18;
        private const int ObjectOptionDesignerObjectForceUseOfSetOptionString = 19;
        private const int ObjectOptionLabelSizeCalcIfRulersHidden = 25;
        private const int ObjectOptionNoContentDialog = 28;
        private const int ObjectOptionVarSizeFieldAdjustPriority = 35;
        private const int ObjectOptionRibbonSmallBitmapHBITMAP = 38;
        private const int ObjectOptionRibbonLargeBitmapHBITMAP = 39;

        /// <summary>
        /// Flag passed to the notify sink's UpdateView when the view is reported as changed; 0 is
        /// passed otherwise.
        /// </summary>
        private const int UpdateViewNtfyView = 2;

        /// <summary>
        /// Printer reference DC received through SetOption; Show passes it to
        /// DrawDesignerObjectEventArgs as the reference device for the Graphics.
        /// </summary>
        private IntPtr _refhDC;
        /// <summary>
        /// Both sinks come from the single object given to SetNtfySink; UpdateView uses the first
        /// and ResetIdleIterationCounter the second.
        /// </summary>
        private IDesignerObjectNotifySink _ntfySink;
        private IDesignerObjectNotifySink2 _ntfySink2;
        private DesignerPropertyCollection _designerProperties;
        private bool disposed;
        /// <summary>
        /// Cache of the last heights computed in GetVarSizeInfo; the flag keeps them valid until
        /// the next Show clears it.
        /// </summary>
        private bool _varSizeKnown;
        private int _lastMinHeight;
        private int _lastIdealHeight;
        #endregion


        /// <summary>
        /// A new object starts with a 12-point generic sans-serif font that it owns: Dispose frees
        /// it and SetFont replaces it.
        /// </summary>
        public DesignerObject()
        {
            Font = new Font(FontFamily.GenericSansSerif, 12, GraphicsUnit.Point);

            AllowPageBreak = false;
            PrintFinished = false;

            SupportsContentDialog = true;

            // The property collection gets this object as its parent; Clone builds a separate
            // collection for each clone.
            this.DesignerProperties = new DesignerPropertyCollection(this);
        }

        #region Properties

        /// <summary>
        /// Engine job handle, 0 until SetLLJob is called; UnitSystem and GetVarSizeInfo pass it to
        /// LlGetOption.
        /// </summary>
        protected int JobHandle { get; set; }
        #endregion

        #region Menus

        /// <summary>
        /// Reported to the engine inverted: GetOption's no-content-dialog option answers 1 when
        /// this is false.
        /// </summary>
        public bool SupportsContentDialog { get; set; }


        #endregion

        #region IDispose

        /// <summary>
        /// Frees and nulls each owned GDI object only on an explicit dispose; the disposed flag
        /// turns later calls into no-ops. Clone gives each clone its own copies of these objects,
        /// so disposing one object leaves the other's icon, images and font intact.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (Font != null)
                    {
                        Font.Dispose();
                        Font = null;
                    }
                    if (Icon != null)
                    {
                        Icon.Dispose();
                        Icon = null;
                    }
                    if (SmallRibbonImage != null)
                    {
                        SmallRibbonImage.Dispose();
                        SmallRibbonImage = null;
                    }
                    if (LargeRibbonImage != null)
                    {
                        LargeRibbonImage.Dispose();
                        LargeRibbonImage = null;
                    }
                }
                base.Dispose(disposing);
                this.disposed = true;
            }
        }

        #endregion


        /// <summary>
        /// Returns the whole set of all used unit of measurement of a running LL print job.
        /// </summary>

        [Browsable(false)]
        public LlUnits UnitSystem { get { return (LlUnits)(int)LlCore.LlGetOption(JobHandle, LlOptionUnits); } }


        // interface implementations

        #region Interface implementation

        int IDesignerObject.SetLLJob(int hLLJob, int pLLBase)
        {
            // The pLLBase argument is ignored; only the job handle is kept.
            JobHandle = hLLJob;

            return 0;
        }

        int IDesignerObject.GetName(out string pbsName)
        {
            // Throws instead of returning an HRESULT, so ObjectName must be set before the engine
            // asks for it; GetDescr and GetIcon follow the same rule for Description and Icon.
            if (string.IsNullOrEmpty(this.ObjectName))
                throw new ListLabelException("ObjectName property can't be null nor empty");

            pbsName = this.ObjectName;
            return 0;
        }

        int IDesignerObject.GetDescr(out string pbsDescr)
        {
            if (string.IsNullOrEmpty(this.Description))
                throw new ListLabelException("Description property can't be null nor empty");

            pbsDescr = this.Description;
            return 0;
        }

        int IDesignerObject.GetIcon(out IntPtr phIcon)
        {
            if (this.Icon == null)
                throw new ListLabelException("Icon property can't be null");

            // The handle belongs to the Icon this object owns, so it remains usable only until
            // that Icon is disposed or replaced.
            phIcon = this.Icon.Handle;
            return 0;
        }

        int IDesignerObject.IsProjectSupported(int nProjType, out bool pbSupported)
        {
            // Every project type is reported as supported.
            pbSupported = true;
            return 0;
        }

        /// <summary>
        /// Options that are not listed are ignored, and 0 is still returned. For Placement and
        /// PageIsOutOfPrintingRange only a value of exactly 1 counts as true.
        /// </summary>
        int IDesignerObject.SetOption(int nOption, int nValue)
        {
            switch ((LlxObjectOptions)nOption)
            {
                case LlxObjectOptions.PrinterDC:
                    // The DC arrives as an int and is widened to IntPtr before it is stored.
                    _refhDC = (IntPtr)nValue;
                    break;
                case LlxObjectOptions.Placement:
                    IsInTableCell = nValue == 1;
                    break;
                case LlxObjectOptions.PageIsOutOfPrintingRange:
                    PageIsOutOfPrintingRange = nValue == 1;
                    break;
                case (LlxObjectOptions)ObjectOptionDesignerObjectInitialized:
                    OnInitializationFinished();
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Every branch reports success (0). Cases that end in break fall through to the final
        /// return, and any option not listed here yields 0.
        /// </summary>
        int IDesignerObject.GetOption(int nOption, out IntPtr pnValue)
        {
            switch (nOption)
            {
                case ObjectOptionDisableSetFocus:
                // These two ids get the same answer, 1, as DisableSetFocus.
                case 5:
                case 26:
                    pnValue = (IntPtr)1;
                    return 0;

                case ObjectOptionAllowPageBreak:
                    if (AllowPageBreak)
                        pnValue = (IntPtr)1;
                    else
                        pnValue = (IntPtr)0;
                    return 0;

                case ObjectOptionLLViewerIsControlledByDesignerObject:
                    pnValue = (IntPtr)(1);
                    break;

                case ObjectOptionLabelSizeCalcIfRulersHidden:
                    pnValue = (IntPtr)(0);
                    break;


                case ObjectOptionNoContentDialog:
                    pnValue = (IntPtr)(SupportsContentDialog ? 0 : 1);
                    break;

                case ObjectOptionVarSizeFieldAdjustPriority:
                    pnValue = (IntPtr)10000;
                    break;


                case ObjectOptionRibbonSmallBitmapHBITMAP:
                    // A null image gives IntPtr.Zero, because using accepts a null resource.
                    // Otherwise the image is copied into a temporary Bitmap and GetHbitmap creates
                    // a separate GDI bitmap that outlives that Bitmap, which is disposed when the
                    // using block ends.
                    using (Bitmap bitmap = SmallRibbonImage != null ? new Bitmap(SmallRibbonImage) : null)
                        pnValue = bitmap != null ? bitmap.GetHbitmap() : IntPtr.Zero;
                    break;


                case ObjectOptionRibbonLargeBitmapHBITMAP:
                    using (Bitmap bitmap = LargeRibbonImage != null ? new Bitmap(LargeRibbonImage) : null)
                        pnValue = bitmap != null ? bitmap.GetHbitmap() : IntPtr.Zero;
                    break;

                case ObjectOptionDesignerObjectForceUseOfSetOptionString:
                    pnValue = (IntPtr)(1);
                    return 0;

                default:
                    pnValue = (IntPtr)0;
                    return 0;
            }

            return 0;
        }
        #endregion

        /// <summary>
        /// Set only when SetOptionString receives the "ExportFormat" option.
        /// </summary>
        public string ExportFormat { get; private set; }
        /// <summary>
        /// Set from SetOption; true only when the engine passes 1.
        /// </summary>
        public bool PageIsOutOfPrintingRange { get; private set; }

        /// <summary>
        /// Returns true when no second sink was supplied. Otherwise returns true only if the sink's
        /// call returns 0.
        /// </summary>
        protected bool ResetIdleIterationCounter()
        {
            var ret = true;

            if (this._ntfySink2 != null)
                ret = this._ntfySink2.ResetIdleIterationCounter() == 0 ? true : false;

            return ret;
        }

        [Browsable(false)]
        public event SetOptionStringHandler SetOptionString;
        /// <summary>
        /// Raised for every option string before SetOptionString's own handling of it.
        /// </summary>
        protected virtual void OnSetOptionString(SetOptionStringEventArgs e)
        {
            if (this.SetOptionString != null)
                this.SetOptionString(this, e);
        }

        /// <summary>
        /// Raises the event for every option first. For "ExportFormat" it stores the text before
        /// raising PrintStartDesignerObject, so handlers of that event already see the new
        /// ExportFormat. Always returns 0.
        /// </summary>
        int IDesignerObject.SetOptionString(string sOption, string sText)
        {
            this.OnSetOptionString(new SetOptionStringEventArgs(sOption, sText));

            if (sOption == "ExportFormat")
            {
                this.ExportFormat = sText;

                this.OnPrintStartDesignerObject(new EventArgs());
            }

            return 0;
        }

        int IDesignerObject.GetOptionString(string sOption, out string psText)
        {
            // The output is an empty string on every path except the tooltip path.
            psText = string.Empty;

            // The help-string query answers 1 with empty text.
            if (sOption == "LL.MouseMove.HelpString")
                return 1;

            if (sOption == "TooltipDescr")
            {
                // May be null, because DefaultValue does not set TooltipDescription and nothing
                // else initializes it.
                psText = TooltipDescription;
                return 0;
            }

            return E_FAIL;
        }

        /// <summary>
        /// Loads ObjectProperties from the engine's stream. If deserialization throws, the existing
        /// dictionary is kept, because the assignment happens only after Deserialize returns. If an
        /// ObjectPropertiesLoaded handler throws, the new dictionary is already in place but E_FAIL
        /// is still returned. Every exception is logged and turned into E_FAIL.
        /// </summary>
        int IDesignerObject.SetParameters(Object pUnk)
        {
            try
            {
                ILlStream llStrm = (ILlStream)pUnk;

                // rewind stream
                long dummy;
                llStrm.Seek(0, 0, out dummy);

                // instanciate a special stream object wrapping the LL stream
                using (LlMemoryStream strm = new LlMemoryStream(llStrm))
                {
                    // The resolve handler is attached only while deserializing and detached in
                    // finally, so it is never left registered after this call.
                    AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
                    try
                    {
                        // Types named in the stream pass through ObjectPropertiesBinder, so a
                        // disallowed type stops deserialization with a SerializationException.
                        BinaryFormatter bf = new BinaryFormatter { Binder = new ObjectPropertiesBinder(GetType().Assembly) };
                        this._objectProperties = (System.Collections.IDictionary)bf.Deserialize(strm);
                        OnObjectPropertiesLoaded();
                    }
                    finally
                    {
                        AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.LogExceptionDetails(ex, null);
                return E_FAIL;
            }
            return 0;
        }

        /// <summary>
        /// Binds the types an object's properties are stored with: plain values (primitives, strings, decimals,
        /// dates, time spans, GUIDs, enums), the framework's collections of them, System.Drawing's types and the
        /// types of the designer object's own assembly. Any other type in the stream is refused.
        /// </summary>
        private sealed class ObjectPropertiesBinder : SerializationBinder
        {
            /// <summary>
            /// Assembly of the designer object's own type, whose types the binder accepts in
            /// addition to the fixed list.
            /// </summary>
            private readonly Assembly _ownAssembly;

            internal ObjectPropertiesBinder(Assembly ownAssembly)
            {
                _ownAssembly = ownAssembly;
            }

            /// <summary>
            /// Builds an assembly-qualified name and resolves it with Type.GetType. An unresolvable
            /// or disallowed name throws, and SetParameters reports that as E_FAIL. For example,
            /// "System.Collections.Hashtable" in the core library resolves and passes the namespace
            /// test.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAllowed(type))
                    throw new SerializationException("The type '" + typeName + "' is not allowed in the properties of a designer object.");
                return type;
            }

            /// <summary>
            /// Arrays are judged by their element type recursively, so int[][] goes to int[] and
            /// then to int. A generic type needs every type argument allowed and must then pass the
            /// base test itself. For example, Dictionary&lt;string, Color&gt; passes: string and
            /// Color are allowed, and Dictionary comes from System.Collections.Generic in the core
            /// library.
            /// </summary>
            private bool IsAllowed(Type type)
            {
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());
                if (type.IsGenericType && !type.GetGenericArguments().All(IsAllowed))
                    return false;
                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid)
                    || (type.Assembly == typeof(object).Assembly && (type.Namespace == "System.Collections" || type.Namespace == "System.Collections.Generic"))
                    || type.Assembly == typeof(Color).Assembly || type.Assembly == _ownAssembly;
            }
        }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            Assembly result = null;
            string expectedAssemblyName = args.Name.Split(',')[0];
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                string loadedAssemblyName = assembly.FullName.Split(',')[0];
                if (expectedAssemblyName == loadedAssemblyName)
                {
                    result = assembly;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the dictionary to the engine stream without a binder, and any exception goes
        /// straight to the caller. Values stored here can be read back by SetParameters only if
        /// their types pass ObjectPropertiesBinder.
        /// </summary>
        int IDesignerObject.GetParameters(Object pUnk)
        {
            using (LlMemoryStream strm = new LlMemoryStream((ILlStream)pUnk))
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(strm, this._objectProperties);
            }

            return 0;
        }

        /// <summary>
        /// Acts only on clones this object created on the calling thread, found by its managed
        /// thread id; with no entry nothing happens. It disposes the list from the front until the
        /// list is empty, then drops the thread's entry.
        /// </summary>
        internal void DisposeAllClonesForCurrentThread()
        {
            var id = System.Threading.Thread.CurrentThread.ManagedThreadId;
            if (!this._clones.ContainsKey(id))
                return;

            var list = this._clones[id];

            while (list.Count != 0)
            {
                var clone = list[0];
                clone.Dispose();
                list.Remove(clone);
            }

            this._clones.Remove(id);

        }

        /// <summary>
        /// MemberwiseClone copies every field, including event subscribers, job handle, sinks,
        /// PrintFinished and the cached heights. The icon, images and font are then replaced with
        /// copies so each object owns its own. ObjectProperties becomes a new Hashtable holding the
        /// same values, and each DesignerProperty is cloned and re-parented to the clone.
        /// </summary>
        int IDesignerObject.Clone([MarshalAs(UnmanagedType.IUnknown)] out Object ppNewObj)
        {
            ppNewObj = this.MemberwiseClone();
            DesignerObject lldo = ppNewObj as DesignerObject;
            if (lldo != null)
            {
                if (Icon != null)
                    lldo.Icon = this.Icon.Clone() as Icon;
                if (SmallRibbonImage != null)
                    lldo.SmallRibbonImage = this.SmallRibbonImage.Clone() as Image;
                if (LargeRibbonImage != null)
                    lldo.LargeRibbonImage = this.LargeRibbonImage.Clone() as Image;
                if (Font != null)
                    lldo.Font = this.Font.Clone() as Font;

                lldo._objectProperties = new Hashtable();
                foreach (var key in ObjectProperties.Keys)
                    lldo.ObjectProperties.Add(key, ObjectProperties[key]);

                lldo.DesignerProperties = new DesignerPropertyCollection(lldo);
                foreach (DesignerProperty prop in DesignerProperties)
                {
                    var clone = prop.Clone();
                    clone.Parent = lldo;
                    lldo.DesignerProperties.Add(clone);
                }

            }

            // Raised on the original after the clone has its own resources and properties, so
            // handlers can adjust the clone through e.Clone.
            OnPostCloneDesignerObject(new PostCloneDesignerObjectEventArgs(lldo));

            // MemberwiseClone would share the original's clone dictionary, so the clone gets an
            // empty one. The clone is then recorded in the original's list for the calling thread,
            // which is created on first use.
            lldo._clones = new Dictionary<int, List<DesignerObject>>();
            if (this._clones.ContainsKey(System.Threading.Thread.CurrentThread.ManagedThreadId))
                this._clones[System.Threading.Thread.CurrentThread.ManagedThreadId].Add(lldo);
            else
            {
                var ls = new List<DesignerObject>();
                ls.Add(lldo);
                this._clones.Add(System.Threading.Thread.CurrentThread.ManagedThreadId, ls);
            }

            return 0;
        }

        /// <summary>
        /// Created starts as true, so without a handler creation succeeds; a handler cancels by
        /// setting it false, which returns E_FAIL. Disposing the args also disposes the designer
        /// window if a handler fetched it.
        /// </summary>
        int IDesignerObject.FirstCreation(IntPtr hWndParent)
        {
            using (CreateDesignerObjectEventArgs e = new CreateDesignerObjectEventArgs(hWndParent))
            {
                OnCreateDesignerObject(e);
                if (!e.Created)
                    return E_FAIL;
            }
            return 0;
        }

        int IDesignerObject.GetMinDimensionsSCM(bool bForNew, ref int ptMinSize)
        {
            // Not implemented; the engine receives E_NOTIMPL, as it does for the other interface
            // methods that return it below.
            return E_NOTIMPL;
        }

        /// <summary>
        /// In design mode (destination below 2) the handler is always called. When printing after
        /// PrintFinished is set, the rectangle collapses to zero height and no event is raised.
        /// Otherwise the handler draws, and the ClipRectangle it leaves is written back as the area
        /// used. For example, shrinking a 500-unit-high clip to 200 reports 200 to the engine.
        /// </summary>
        int IDesignerObject.Show(IntPtr hDC, ref RECT prcPaint, IntPtr hExportProfJob, IntPtr hExportProfList, int nExportVerbosity, int nDestination, bool bSelected)
        {
            if (this.PrintFinished && nDestination >= FirstPrintDestination)
            {
                // make item invisible when we have printed this designer object already (we might be printed again if we are in a table cell, in a "right aligned bound" and the band got a lot higher)
                prcPaint.bottom = prcPaint.top;
                return 0;
            }

            using (DrawDesignerObjectEventArgs e = new DrawDesignerObjectEventArgs(hDC, this._refhDC, (Rectangle)prcPaint, PrintFinished,
                    nDestination < FirstPrintDestination, nDestination >= FirstPrintDestination))
            {
                OnDrawDesignerObject(e);

                // The args start with the current flag, so a handler that leaves it alone keeps
                // the state unchanged.
                PrintFinished = e.PrintFinished;

                prcPaint = (RECT)e.ClipRectangle;
            }

            // The early collapse return above skips this line, so only a real draw discards the
            // cached heights.
            this._varSizeKnown = false; // rubout the var height sizes, new drawing could require a new calculation

            return 0;
        }

        int IDesignerObject.GetTrueRect(ref RECT prc)
        {
            return E_NOTIMPL;
        }

        int IDesignerObject.GetErrorcode()
        {
            // Always reports no error.
            return 0; // everything went fine
        }

        /// <summary>
        /// Uses 0 for yes and 1 for no, as the print-state queries below do.
        /// </summary>
        int IDesignerObject.AllowPageBreak()
        {
            if (AllowPageBreak)
                return 0;
            else
                return 1;
        }

        /// <summary>
        /// Identical to ForceResetPrintState: handlers run before PrintFinished is cleared.
        /// </summary>
        int IDesignerObject.ResetPrintState()
        {
            var e = new EventArgs();
            this.OnResetPrintState(e);

            PrintFinished = false;
            return 0;
        }

        int IDesignerObject.ForceResetPrintState()
        {
            var e = new EventArgs();
            this.OnResetPrintState(e);

            PrintFinished = false;
            return 0;
        }

        /// <summary>
        /// PrintWaiting and PrintUnfinished answer yes (0) while PrintFinished is false;
        /// PrintFinished and PrintPastFinished below answer yes once it is true.
        /// </summary>
        int IDesignerObject.PrintWaiting()
        {
            if (!PrintFinished)
                return 0;
            else
                return 1;
        }

        int IDesignerObject.PrintUnfinished()
        {
            if (!PrintFinished)
                return 0;
            else
                return 1;
        }

        int IDesignerObject.PrintFinished()
        {
            if (PrintFinished)
                return 0;
            else
                return 1;
        }

        int IDesignerObject.PrintPastFinished()
        {
            if (PrintFinished)
                return 0;
            else
                return 1;
        }

        /// <summary>
        /// Both casts are made on the same object, so a sink that lacks either interface causes
        /// InvalidCastException. UpdateView needs this call to have happened first.
        /// </summary>
        int IDesignerObject.SetNtfySink(object pNtfySink)
        {
            this._ntfySink = (IDesignerObjectNotifySink)pNtfySink;
            this._ntfySink2 = (IDesignerObjectNotifySink2)pNtfySink;
            return 0;
        }

        /// <summary>
        /// The mouse point is ignored. After the handler runs, the view is refreshed immediately,
        /// and it is flagged as changed only if the handler set HasChanged.
        /// </summary>
        int IDesignerObject.Edit(IntPtr hWnd, PointInt ptMouse)
        {
            using (EditDesignerObjectEventArgs e = new EditDesignerObjectEventArgs(hWnd))
            {
                this.OnEditDesignerObject(e);
                UpdateView(e.HasChanged, true);
            }

            return 0;
        }

        int IDesignerObject.ClearEditPartInfo()
        {
            return E_NOTIMPL;
        }

        int IDesignerObject.CanEditPart(PointInt ptMouse, IntPtr phMenu)
        {
            return E_NOTIMPL;
        }

        int IDesignerObject.EditPart(IntPtr hWnd, PointInt ptMouse, int nMenuID)
        {
            return E_NOTIMPL;
        }

        int IDesignerObject.CancelEditPart()
        {
            return E_NOTIMPL;
        }

        int IDesignerObject.OnDragDrop(IntPtr pDataObj, int grfKeyState, PointInt p, IntPtr pdwEffect, bool bQuery)
        {
            return E_NOTIMPL;
        }

        int IDesignerObject.IsSetFontSupported(out bool pbSupported)
        {
            // Font changes are always reported as supported.
            pbSupported = true;
            return 0;
        }

        /// <summary>
        /// The old font is disposed before the LOGFONT at pLF is converted; nSize and rgbColor are
        /// ignored.
        /// </summary>
        int IDesignerObject.SetFont(IntPtr pLF, int nSize, IntPtr rgbColor)
        {
            this.Font?.Dispose();
            this.Font = Font.FromLogFont(pLF);
            return 0;
        }

        int IDesignerObject.OnObject(IntPtr hDC, PointInt ptMouse)
        {
            return E_NOTIMPL;
        }

        int IDesignerObject.InObject(IntPtr hDC, PointInt ptMouse)
        {
            return E_NOTIMPL;
        }

        int IDesignerObject.CalcDistanceToFrame(IntPtr hDC, PointInt ptMouse, ref int pnDistance)
        {
            return E_NOTIMPL;
        }

        int IDesignerObject.OnMouseMove(IntPtr hDC, PointInt ptMouse, ref IntPtr phCrs)
        {
            return E_NOTIMPL;
        }

        int IDesignerObject.OnMouseLButton(IntPtr hDC, PointInt ptMouse, IntPtr hWnd)
        {
            return E_NOTIMPL;
        }

        int IDesignerObject.OnDeclareChartRow(string sActiveTable)
        {
            return E_NOTIMPL;
        }

        int IDesignerObject.CanCreateObjectFromType(int nLLType, string sVarName, [MarshalAs(UnmanagedType.LPStruct)] ref RECT prcCreate)
        {
            return E_NOTIMPL;
        }

        /// <summary>
        /// Has three paths. First, cached heights are returned until the next Show. Second, given
        /// an available-space rectangle, the handler starts from the engine's values and its
        /// results are cached. For example, when the handler sets 300 and 800, a second call before
        /// Show returns 300 and 800 without raising the event. Third, with no rectangle and a
        /// minimum of int.MaxValue, the answer is 0 if already printed or 1 otherwise. Any other
        /// call leaves both values untouched.
        /// </summary>
        int IDesignerObject.GetVarSizeInfo(IntPtr hDC, IntPtr prcSpaceAvailable, ref int pnMinHeight, ref int pnIdealHeight)
        {
            if (!this._varSizeKnown)
            {
                if (prcSpaceAvailable != IntPtr.Zero)
                {
                    RECT rc = (RECT)Marshal.PtrToStructure(prcSpaceAvailable, typeof(RECT));

                    using (GetFieldHeightInformationEventArgs e = new GetFieldHeightInformationEventArgs(hDC, (Rectangle)rc, pnMinHeight, pnIdealHeight,
                            (int)LlCore.LlGetOption(JobHandle, LlOptionPreviewMagnification) >= 2))
                    {
                        OnGetFieldHeightInformation(e);
                        pnMinHeight = e.MinimalHeight;
                        pnIdealHeight = e.IdealHeight;

                        this._lastIdealHeight = e.IdealHeight;
                        this._lastMinHeight = e.MinimalHeight;
                    }

                    this._varSizeKnown = true;
                }
                else if (pnMinHeight == int.MaxValue)
                {
                    if (this.PrintFinished)
                        pnMinHeight = 0; // minimum height 0 -> become invisible
                    else
                        pnMinHeight = 1; // minimum height 1 -> do your printing :) ...
                }
            }
            else
            {
                pnMinHeight = this._lastMinHeight;
                pnIdealHeight = this._lastIdealHeight;
            }

            return 0;
        }


        #region Designer and LL Properties - Standard behavior

        /// <summary>
        /// Returns / Sets the designer object name.
        /// </summary>
        [DefaultValue(""), Description("Name of the designer object")]
        [Category("Designer")]
        public string ObjectName { get { return this._objectName; } set { this._objectName = value; } }

        /// <summary>
        /// Returns / Sets the designer object description.
        /// </summary>
        [DefaultValue(""), Description("Description of the designer object")]
        [Category("Designer")]
        public string Description { get { return this._description; } set { this._description = value; } }

        /// <summary>
        /// Set from the draw handler's result, cleared by either reset, read by Show,
        /// GetVarSizeInfo and the print-state queries, and copied into clones.
        /// </summary>
        bool PrintFinished { get; set; }

        /// <summary>
        /// Returns / Sets whether the object pieces can get printed on several pages (x,count,y,count)-wise
        /// </summary>
        [DefaultValue(false), Category("Designer")]
        public bool AllowPageBreak { get; set; }

        /// <summary>
        /// GetIcon hands this to the engine by handle, and GetName-style rules apply: it must be
        /// non-null when asked for.
        /// </summary>
        [DefaultValue(null), Description("Icon for the designer object (16x16 pixels)"), Category("Designer")]
        public Icon Icon { get; set; }

        /// <summary>
        /// GetOption converts the small and large ribbon images to HBITMAPs on request; a null
        /// image is sent as IntPtr.Zero.
        /// </summary>
        [DefaultValue(null), Description("Small ribbon image for the designer object (PNG with alpha, 16x16 pixels)"), Category("Designer")]
        public Image SmallRibbonImage { get; set; }

        [DefaultValue(null), Description("Large ribbon image for the designer object (PNG with alpha, 32x32 pixels)"), Category("Designer")]
        public Image LargeRibbonImage { get; set; }

        /// <summary>
        /// Returned through GetOptionString for the "TooltipDescription" option.
        /// </summary>
        [DefaultValue(""), Description("Ribbon tooltip description"), Category("Designer")]
        public string TooltipDescription { get; set; }

        [DefaultValue(null), Description("Font for the designer object"), Category("Designer")]
        public Font Font { get; set; }

        /// <summary>
        /// Exposes the live dictionary that GetParameters saves, so entries added here are
        /// persisted. SetParameters and Clone replace the instance, so callers should not keep a
        /// reference across those calls.
        /// </summary>
        [Browsable(false)]
        public IDictionary ObjectProperties
        {
            get { return this._objectProperties; }
        }

        /// <summary>
        /// Set from SetOption's Placement option; true only for the value 1.
        /// </summary>
        [Browsable(false)]
        public bool IsInTableCell { get; private set; }

        /// <summary>
        /// Raised on the original object from Clone.
        /// </summary>
        [Browsable(false)]
        public event PostCloneDesignerObjectHandler PostCloneDesignerObject;
        protected virtual void OnPostCloneDesignerObject(PostCloneDesignerObjectEventArgs e)
        {
            if (this.PostCloneDesignerObject != null)
                this.PostCloneDesignerObject(this, e);
        }

        #endregion


        #region Designer and LL Properties - Specialized behavior

        /// <summary>
        /// Starts as an empty Hashtable and is replaced wholesale by SetParameters and, in clones,
        /// by Clone.
        /// </summary>
        internal IDictionary _objectProperties = new System.Collections.Hashtable();
        private string _objectName = string.Empty;
        private string _description = string.Empty;
        /// <summary>
        /// Clones created by this object, keyed by the creating thread's ManagedThreadId.
        /// </summary>
        Dictionary<int, List<DesignerObject>> _clones = new Dictionary<int, List<DesignerObject>>();
        #endregion

        #region Events

        /// <summary>
        /// Without a subscriber, Show leaves the clip rectangle and PrintFinished as they were.
        /// </summary>
        [Description("Allows to draw your custom designer object"), Browsable(true)]
        public event DrawDesignerObjectHandler DrawDesignerObject;
        protected virtual void OnDrawDesignerObject(DrawDesignerObjectEventArgs e)
        {
            if (this.DrawDesignerObject != null)
                this.DrawDesignerObject(this, e);
        }

        [Description("Allows to edit your custom designer object"), Browsable(true)]
        public event EditDesignerObjectHandler EditDesignerObject;
        protected virtual void OnEditDesignerObject(EditDesignerObjectEventArgs e)
        {
            if (this.EditDesignerObject != null)
                this.EditDesignerObject(this, e);
        }

        /// <summary>
        /// Without a subscriber, Created stays true and FirstCreation succeeds.
        /// </summary>
        [Description("Occurs if an object is firstly placed on the workspace"), Browsable(true)]
        public event CreateDesignerObjectHandler CreateDesignerObject;
        protected virtual void OnCreateDesignerObject(CreateDesignerObjectEventArgs e)
        {
            if (this.CreateDesignerObject != null)
                this.CreateDesignerObject(this, e);
        }


        /// <summary>
        /// Raised by both reset methods before PrintFinished is cleared.
        /// </summary>
        [Browsable(true)]
        public event ResetPrintStateDesignerObjectHandler ResetPrintState;
        protected virtual void OnResetPrintState(EventArgs e)
        {
            if (this.ResetPrintState != null)
                this.ResetPrintState(this, e);
        }

        /// <summary>
        /// Without a subscriber, GetVarSizeInfo returns and caches the heights the engine passed
        /// in.
        /// </summary>
        [Browsable(true)]
        public event GetFieldHeightInformationHandler GetFieldHeightInformation;
        protected virtual void OnGetFieldHeightInformation(GetFieldHeightInformationEventArgs e)
        {
            if (this.GetFieldHeightInformation != null)
                this.GetFieldHeightInformation(this, e);
        }

        /// <summary>
        /// Raised from SetOption when the initialization option id arrives.
        /// </summary>
        public event EventHandler<EventArgs> InitializationFinished;
        protected virtual void OnInitializationFinished()
        {
            this.InitializationFinished?.Invoke(this, new EventArgs());
        }


        /// <summary>
        /// Raised from SetOptionString after ExportFormat has been stored.
        /// </summary>
        [Browsable(false)]
        public event PrintStartDesignerObjectHandler PrintStartDesignerObject;
        protected virtual void OnPrintStartDesignerObject(EventArgs e)
        {
            if (this.PrintStartDesignerObject != null)
                this.PrintStartDesignerObject(this, e);
        }


        /// <summary>
        /// Raised from SetParameters right after the dictionary is replaced, while the resolve
        /// handler is still attached.
        /// </summary>
        [Browsable(false)]
        public event EventHandler<EventArgs> ObjectPropertiesLoaded;
        protected virtual void OnObjectPropertiesLoaded()
        {
            if (this.ObjectPropertiesLoaded != null)
                this.ObjectPropertiesLoaded(this, new EventArgs());
        }

        #endregion


        public void UpdateView(bool changed)
        {
            UpdateView(changed, false);
        }

        /// <summary>
        /// Requires SetNtfySink to have been called first. A changed view sends flag 2 and an
        /// unchanged one sends 0.
        /// </summary>
        public void UpdateView(bool changed, bool immediate)
        {
            this._ntfySink.UpdateView(changed ? UpdateViewNtfyView : 0, immediate);
        }

        /// <summary>
        /// Replaced only in the constructor and in Clone, each time with a collection parented to
        /// its owner.
        /// </summary>
        public DesignerPropertyCollection DesignerProperties
        {
            get { return this._designerProperties; }
            private set { this._designerProperties = value; }
        }

        /// <summary>
        /// Shared cursor for IPropertyEnumeration.Next, created on first use and set back to null
        /// once the end is reached.
        /// </summary>
        IEnumerator<DesignerProperty> _designerPropertyEnumerator = null;


        /// <summary>
        /// Hands out at most one property per call whatever size asks for, and always returns 0;
        /// the end is signalled by count 0. At the end the enumerator is dropped, so the next call
        /// starts over. For example, with two properties the calls yield counts 1, 1, 0, and then
        /// start again at the first property.
        /// </summary>
        int IPropertyEnumeration.Next(int size, out Object property, out int count)
        {
            if (this._designerPropertyEnumerator == null)
                this._designerPropertyEnumerator = this.DesignerProperties.GetEnumerator();


            if (this._designerPropertyEnumerator.MoveNext())
            {
                property = this._designerPropertyEnumerator.Current;
                count = 1;
            }
            else
            {
                property = null;
                count = 0;
                this._designerPropertyEnumerator.Dispose();
                this._designerPropertyEnumerator = null;
            }

            return 0;
        }

        int IPropertyEnumeration.Skip(int value)
        {
            return E_NOTIMPL;
        }

        /// <summary>
        /// Does nothing before enumeration has started, since the next Next call will then begin at
        /// the start anyway.
        /// </summary>
        int IPropertyEnumeration.Reset()
        {
            if (this._designerPropertyEnumerator != null)
                this._designerPropertyEnumerator.Reset();

            return 0;
        }

        IPropertyEnumeration IPropertyEnumeration.Clone()
        {
            // Raised as a COMException carrying E_NOTIMPL as its HRESULT.
            throw new COMException("Cloning the property enumeration is not supported.", E_NOTIMPL);
        }
    }


    /// <summary>
    /// Carries the engine's starting heights and the space available to the height handler. Its
    /// Graphics is built from the given DC, which also serves as its own reference device.
    /// </summary>
    public class GetFieldHeightInformationEventArgs : EventArgs, IDisposable
    {
        private bool disposed;

        Rectangle _rectangle;
        Graphics _graphics;

        public GetFieldHeightInformationEventArgs(IntPtr hDC, Rectangle rectangle, int pnMinHeight, int pnIdealHeight, bool scale)
        {
            this._rectangle = rectangle;
            // The same DC is passed as both target and reference; scale comes from the
            // preview-magnification check in GetVarSizeInfo.
            this._graphics = GDIPlusHelper.GetGraphicsFromhDC(hDC, hDC, rectangle, scale);

            MinimalHeight = pnMinHeight;
            IdealHeight = pnIdealHeight;
        }

        /// <summary>
        /// The handler's result is read back as the minimum height and cached by GetVarSizeInfo.
        /// </summary>
        public int MinimalHeight { get; set; }

        public int IdealHeight { get; set; }

        public Rectangle AvailableSpace { get { return this._rectangle; } }


        public Graphics Graphics { get { return this._graphics; } }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~GetFieldHeightInformationEventArgs()
        {
            Dispose(false);
        }

        /// <summary>
        /// The Graphics is disposed only on an explicit Dispose; the finalizer path only skips it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !this.disposed)
            {
                this._graphics.Dispose();
                this.disposed = true;
            }
        }
    }


    /// <summary>
    /// Hands the freshly made clone to PostCloneDesignerObject handlers.
    /// </summary>
    public class PostCloneDesignerObjectEventArgs : EventArgs
    {
        DesignerObject _clone;
        public PostCloneDesignerObjectEventArgs(DesignerObject clone)
        {
            this._clone = clone;
        }

        public DesignerObject Clone { get { return this._clone; } }
    }


    /// <summary>
    /// Gives the draw handler a Graphics for the target DC, and the ClipRectangle and PrintFinished
    /// values it sets are read back by Show.
    /// </summary>
    public class DrawDesignerObjectEventArgs : EventArgs, IDisposable
    {
        private bool disposed;

        private Graphics _Graphics;

        private Rectangle _ClipRectangle;
        private bool _printFinished;

        private bool _isDesignMode;


        public DrawDesignerObjectEventArgs(IntPtr hDC, IntPtr refhDC, Rectangle clipRectangle, bool printFinished, bool isDesignMode, bool scale)
        {
            this._ClipRectangle = clipRectangle;
            // The printer reference DC from SetOption serves as the reference device; scale is
            // true when Show is printing.
            this._Graphics = GDIPlusHelper.GetGraphicsFromhDC(hDC, refhDC, clipRectangle, scale);
            this._printFinished = printFinished;
            this._isDesignMode = isDesignMode;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~DrawDesignerObjectEventArgs()
        {
            Dispose(false);
        }

        /// <summary>
        /// The Graphics is disposed only on an explicit Dispose, which Show triggers through its
        /// using block.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !this.disposed)
            {
                this._Graphics.Dispose();
                this.disposed = true;
            }
        }

        public Graphics Graphics { get { return this._Graphics; } }

        /// <summary>
        /// Settable so the handler can report the area actually used, which Show returns to the
        /// engine.
        /// </summary>
        public Rectangle ClipRectangle { get { return this._ClipRectangle; } set { this._ClipRectangle = value; } }

        /// <summary>
        /// Starts with the object's current state; set it to true to make later print passes
        /// collapse the object.
        /// </summary>
        public bool PrintFinished { get { return this._printFinished; } set { this._printFinished = value; } }

        /// <summary>
        /// True when Show's destination is below the first print destination.
        /// </summary>
        public bool IsDesignMode { get { return this._isDesignMode; } }
    }


    /// <summary>
    /// The window wrapper is created on first access to DesignerWindow and disposed with the args
    /// after the handler returns, so handlers must not keep it.
    /// </summary>
    public class EditDesignerObjectEventArgs : EventArgs, IDisposable
    {
        private IntPtr _hWnd;

        private DesignerWindow _designerWindow;
        private bool disposed;

        public EditDesignerObjectEventArgs(IntPtr hWnd)
        {
            this._hWnd = hWnd;
        }

        public System.Windows.Forms.IWin32Window DesignerWindow
        {
            get
            {
                if (this._designerWindow == null)
                    this._designerWindow = new DesignerWindow(this._hWnd);

                return this._designerWindow;
            }
        }
        /// <summary>
        /// Defaults to false, in which case Edit refreshes the view without the changed flag.
        /// </summary>
        public bool HasChanged { get; set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~EditDesignerObjectEventArgs()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (this._designerWindow != null)
                        this._designerWindow.Dispose();
                }

                this.disposed = true;
            }
        }
    }


    /// <summary>
    /// Same lazy window wrapper as the edit args; Created starts as true so creation succeeds
    /// unless a handler vetoes it.
    /// </summary>
    public class CreateDesignerObjectEventArgs : EventArgs, IDisposable
    {
        private IntPtr _hWnd;

        private DesignerWindow _designerWindow;
        private bool disposed;

        public CreateDesignerObjectEventArgs(IntPtr hWnd)
        {
            this._hWnd = hWnd;
            Created = true;
        }

        public System.Windows.Forms.IWin32Window DesignerWindow
        {
            get
            {
                if (this._designerWindow == null)
                    this._designerWindow = new DesignerWindow(this._hWnd);

                return this._designerWindow;
            }
        }

        public bool Created { get; set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~CreateDesignerObjectEventArgs()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (this._designerWindow != null)
                        this._designerWindow.Dispose();
                }

                this.disposed = true;
            }
        }
    }



    /// <summary>
    /// Carries the option name and text exactly as passed to SetOptionString, before any special
    /// handling.
    /// </summary>
    public class SetOptionStringEventArgs : EventArgs
    {
        public string Option { get; set; }
        public string Text { get; set; }

        public SetOptionStringEventArgs(string option, string text)
        {
            this.Option = option;
            this.Text = text;
        }
    }
}
