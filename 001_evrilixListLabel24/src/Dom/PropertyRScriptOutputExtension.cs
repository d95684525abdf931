/*
 * Wraps the R-Script output extension object, exposing its contents and two output settings as raw
 * strings.
 */
namespace evrilix.ListLabel24.Dom
{
    public class PropertyRScriptOutputExtension : DomItem
	{
        #region Constructors
        public PropertyRScriptOutputExtension(DomItem item)
            : base(item.Parent, item.Handle)
        { }
		#endregion
		#region Properties
        /// <summary>
        /// Each of the three properties maps an unknown-property error to string.Empty on read and
        /// drops the value on write, so an empty result does not prove the setting is empty.
        /// </summary>
        public string Contents
		{
			get
			{
				try
				{
                    return GetProperty("Contents");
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
					SetProperty("Contents", value);
				}
				catch (LL_UnknownProperty_Exception)
				{}
			}
		}
		




		/// <summary>
		/// Stored as text with no numeric parsing or range check; the same applies to RScriptOORes.
		/// </summary>
		public string RScriptOOPointsize
		{
			get
			{
				try
				{
                    return GetProperty("RScriptOOPointsize");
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
					SetProperty("RScriptOOPointsize", value);
				}
				catch (LL_UnknownProperty_Exception)
				{}
			}
		}

		public string RScriptOORes
		{
			get
			{
				try
				{
                    return GetProperty("RScriptOORes");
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
					SetProperty("RScriptOORes", value);
				}
				catch (LL_UnknownProperty_Exception)
				{}
			}
		}
		#endregion
	}
}
