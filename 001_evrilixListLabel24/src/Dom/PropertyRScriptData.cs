/*
 * Wraps the R-Script data object. The script text is read and written as a string, and the entries
 * collection is created lazily once per wrapper instance.
 */
namespace evrilix.ListLabel24.Dom
{
    ///The 'RScriptData' object exposes the R-Script text as well as available external data sources that will be accessible via a special script variable
    public class PropertyRScriptData : DomItem
    {
    #region Constructors
		public PropertyRScriptData(DomItem item)
				: base(item.Parent, item.Handle)
        {}
		#endregion
		#region Properties
        private CollectionRScriptEntryItems rscriptDataEntryItemCollection = null;
        public CollectionRScriptEntryItems Entries
        {
            get
            {
                // Built and filled by InitializeList on the first read only, and each later read
                // returns this same instance. Because RScriptData creates a new wrapper on every
                // access, separate PropertyRScriptData wrappers hold separate collections.
                if (rscriptDataEntryItemCollection == null)
                {
                    rscriptDataEntryItemCollection = new CollectionRScriptEntryItems(GetObject("Entries", true));
                    rscriptDataEntryItemCollection.InitializeList();
                }
                return rscriptDataEntryItemCollection;
            }
        }
		
		public string RSCode
		{
			get
			{
				try
				{
                    return GetProperty("RSCode");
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
					SetProperty("RSCode", value);
				}
				catch (LL_UnknownProperty_Exception)
				{}
			}
		}
		#endregion
	}
}
