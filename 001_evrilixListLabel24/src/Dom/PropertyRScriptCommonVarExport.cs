/*
 * Exposes four boolean switches of the R-Script common variable export, each stored in the engine
 * as the text "True" or "False". Reads compare against the exact string "True", so any other
 * stored text counts as false. An unknown property also reads as false, and writes to it are
 * dropped.
 */
namespace evrilix.ListLabel24.Dom
{
    public class PropertyRScriptCommonVarExport : DomItem
	{
        #region Constructors
        /// <summary>
        /// Wraps an existing DOM item by reusing its parent and handle; no new engine object is
        /// created.
        /// </summary>
        public PropertyRScriptCommonVarExport(DomItem item)
            : base(item.Parent, item.Handle)
        { }
		#endregion
		#region Properties
        public bool RScriptCommonChartColors
        {
            get
            {
                try
                {
                    // The comparison is case-sensitive, so a stored "TRUE" or "1" reads as false;
                    // the other three flags behave the same way.
                    return (GetProperty("RScriptCommonChartColors") == "True");
                }
                catch (LL_UnknownProperty_Exception)
                {
                    return false;
                }
            }
            set
            {
                try
                {
                    // Writes the exact strings "True" and "False", the forms the getters
                    // recognise, so a value written here reads back the same as long as the engine
                    // keeps the text as given.
                    SetProperty("RScriptCommonChartColors", value ? "True" : "False");
                }
                catch (LL_UnknownProperty_Exception)
                { }
            }
        }
        public bool RScriptCommonExtents
        {
            get
            {
                try
                {
                    return (GetProperty("RScriptCommonExtents") == "True");
                }
                catch (LL_UnknownProperty_Exception)
                {
                    return false;
                }
            }
            set
            {
                try
                {
                    SetProperty("RScriptCommonExtents", value ? "True" : "False");
                }
                catch (LL_UnknownProperty_Exception)
                { }
            }
        }
        public bool RScriptCommonNamedColors
        {
            get
            {
                try
                {
                    return (GetProperty("RScriptCommonNamedColors") == "True");
                }
                catch (LL_UnknownProperty_Exception)
                {
                    return false;
                }
            }
            set
            {
                try
                {
                    SetProperty("RScriptCommonNamedColors", value ? "True" : "False");
                }
                catch (LL_UnknownProperty_Exception)
                { }
            }
        }
        public bool RScriptCommonSchemeColors
        {
            get
            {
                try
                {
                    return (GetProperty("RScriptCommonSchemeColors") == "True");
                }
                catch (LL_UnknownProperty_Exception)
                {
                    return false;
                }
            }
            set
            {
                try
                {
                    SetProperty("RScriptCommonSchemeColors", value ? "True" : "False");
                }
                catch (LL_UnknownProperty_Exception)
                { }
            }
        }
		#endregion
	}
}
