/*
 * Wraps one region of the project DOM, which carries output settings such as Device, Paper,
 * Layout, Copies, Duplex and SourceTray. Creating constructors start from a zero handle, and
 * Initialize binds the wrapper to a new item before inserting it into the CollectionRegions.
 * Several properties tolerate a missing DOM property: their getters return an empty string or null
 * and their setters drop the write. Set copies the printer name and the printer's DEVMODE data
 * from .NET printer settings into the Device object.
 */
using System.Drawing.Printing;

namespace evrilix.ListLabel24.Dom
{

    public class Region : DomItem
    {
        internal Region(DomItem item) : base(item.Parent, item.Handle)
        {
        }

        /// <summary>
        /// An index at or past Count is clamped to Count - 1, so even appending inserts before the
        /// current last region. An empty collection gets its first region at index 0.
        /// </summary>
        protected void Initialize(CollectionRegions regionCollection, int index)
        {
            // With three regions, the index-less constructor asks for index 3 and gets 2. An index
            // below Count, including a negative one, is passed on unchanged.
            if (index >= regionCollection.Count && regionCollection.Count > 0)
            {
                index = regionCollection.Count - 1;
            }
            DomItem item = regionCollection.NewItem(index, "");
            domHandle = item.Handle;
            internalParentComponent = item.Parent;
            // Insert receives the clamped index, the same one used for NewItem.
            regionCollection.Insert(index, this);
        }

        public Region(CollectionRegions regionCollection) : base(regionCollection.DomItem.Parent, System.IntPtr.Zero)
        {
            Initialize(regionCollection, regionCollection.Count);
        }

        public Region(CollectionRegions regionCollection, int index) : base(regionCollection.DomItem.Parent, System.IntPtr.Zero)
        {
            Initialize(regionCollection, index);
        }


        public string Collate
        {
            get
            {
                return GetProperty("Collate");
            }
            set
            {
                SetProperty("Collate", value);
            }
        }

        public string IsStandardRegion
        {
            get
            {
                // A read that fails with LL_UnknownProperty_Exception yields an empty string, so
                // callers cannot tell a missing property from an empty value.
                try
                {
                    return GetProperty("IsStandardRegion");
                }
                catch (LL_UnknownProperty_Exception)
                {
                    return string.Empty;
                }
            }
        }

        public string UseForOutput
        {
            get
            {
                try
                {
                    return GetProperty("UseForOutput");
                }
                catch (LL_UnknownProperty_Exception)
                {
                    return string.Empty;
                }
            }
            // Writes that throw LL_UnknownProperty_Exception or LL_Expression_Exception are
            // discarded, so the caller gets no sign of the failure. Condition below behaves the
            // same way.
            set
            {
                try
                {
                    SetProperty("UseForOutput", value);
                }
                catch (LL_UnknownProperty_Exception) { }
                catch (LL_Expression_Exception) { }
            }
        }

        public string Condition
        {
            get
            {
                try
                {
                    return GetProperty("Condition");
                }
                catch (LL_UnknownProperty_Exception)
                {
                    return string.Empty;
                }
            }
            set
            {
                try
                {
                    SetProperty("Condition", value);
                }
                catch (LL_UnknownProperty_Exception) { }
                catch (LL_Expression_Exception) { }
            }
        }

        public string Copies
        {
            get
            {
                return GetProperty("Copies");
            }
            set
            {
                SetProperty("Copies", value);
            }
        }

        public PropertyDevice Device
        {
            get
            {
                // Each read builds a new PropertyDevice wrapper over GetObject("Device"); Set
                // reads the property twice and so works through two wrappers.
                return new PropertyDevice(GetObject("Device"));
            }
        }

        public string Duplex
        {
            get
            {
                return GetProperty("Duplex");
            }
            set
            {
                SetProperty("Duplex", value);
            }
        }

        public string FitPage
        {
            get
            {
                return GetProperty("FitPage");
            }
            set
            {
                SetProperty("FitPage", value);
            }
        }

        public string ForcePaperFormat
        {
            get
            {
                return GetProperty("ForcePaperFormat");
            }
            set
            {
                SetProperty("ForcePaperFormat", value);
            }
        }

        public PropertyLayout Layout
        {
            get
            {
                // Returns null both when PropertyExists reports no Layout and when the lookup
                // throws LL_UnknownProperty_Exception, so callers must check for null.
                try
                {
                    if (PropertyExists("Layout"))
                    {
                        return new PropertyLayout(GetObject("Layout"));
                    }
                }
                catch (LL_UnknownProperty_Exception)
                {
                    return null;
                }

                return null;
            }
        }

        public string Name
        {
            get
            {
                try
                {
                    return GetProperty("Name");
                }
                catch (LL_UnknownProperty_Exception)
                {
                    return string.Empty;
                }
            }
            set
            {
                try
                {
                    // Unlike UseForOutput and Condition, only LL_UnknownProperty_Exception is
                    // swallowed here; other failures still propagate.
                    SetProperty("Name", value);
                }
                catch (LL_UnknownProperty_Exception) { }
            }
        }

        public PropertyPaper Paper
        {
            get
            {
                return new PropertyPaper(GetObject("Paper"));
            }
        }

        public void Set(System.Drawing.Printing.PrinterSettings printerSettings)
        {
            // Passing null makes the overload below call GetHdevmode without page settings.
            Set(printerSettings, null);
        }

        public void Set(System.Drawing.Printing.PrinterSettings printerSettings, System.Drawing.Printing.PageSettings pageSettings)
        {
            System.IntPtr hDevMode;
            // With page settings the DEVMODE also reflects them. In both branches GetHdevmode
            // allocates a global memory handle that the caller has to free.
            if (pageSettings != null)
            {
                hDevMode = printerSettings.GetHdevmode(pageSettings);
            }
            else
            {
                hDevMode = printerSettings.GetHdevmode();
            }

            // The printer name is stored wrapped in single quotes, so Printer A becomes 'Printer
            // A'.
            Device.Name = "'" + printerSettings.PrinterName + "'";

            // The block is locked to get a pointer and converted to a string over its full
            // GlobalSize bytes. Only then is it unlocked and freed; freeing earlier would leave
            // the conversion reading released memory.
            var lpDevMode = NativeMethods.GlobalLock(hDevMode);
            Device.Devmode = LlCore.LlConvertBLOBToString(lpDevMode, (int)NativeMethods.GlobalSize(hDevMode), true);
            NativeMethods.GlobalUnlock(hDevMode);
            NativeMethods.GlobalFree(hDevMode);
        }

        public string SourceTray
        {
            get
            {
                return GetProperty("SourceTray");
            }
            set
            {
                SetProperty("SourceTray", value);
            }
        }

        public string UsePhysicalPaper
        {
            get
            {
                return GetProperty("UsePhysicalPaper");
            }
            set
            {
                SetProperty("UsePhysicalPaper", value);
            }
        }

        public string ShowInPrintDialog
        {
            get
            {
                try
                {
                    return GetProperty("ShowInPrintDialog");
                }
                catch (LL_UnknownProperty_Exception)
                {
                    return string.Empty;
                }
            }
            set
            {
                try
                {
                    SetProperty("ShowInPrintDialog", value);
                }
                catch (LL_UnknownProperty_Exception) { }
            }
        }
    }
}
