/*
 * Wraps one text item of a collection. Plain string settings go straight through GetProperty and
 * SetProperty, while background, font and position are returned as new wrapper objects on each
 * read. New items are created through the collection, which supplies the handle and parent before
 * this wrapper is inserted at the chosen index. The output formatter is the one member that turns
 * an unknown-property error into null.
 */
using System;

namespace evrilix.ListLabel24.Dom
{
    public class TextItem : DomItem
    {
        #region Constructors

        internal TextItem(DomItem item)
				: base(item.Parent, item.Handle)
        {}

        protected void Initialize(CollectionTextItems textRegionCollection, int index)
        {
			DomItem newInstance = textRegionCollection.NewItem(index, "");
			this.domHandle = newInstance.Handle;
			this.internalParentComponent = newInstance.Parent;
            textRegionCollection.Insert(index, this);
        }

        public TextItem(CollectionTextItems textRegionCollection)
                : base(textRegionCollection.DomItem.Parent, IntPtr.Zero)
        {
            Initialize(textRegionCollection, textRegionCollection.Count);
        }

        /// <summary>
        /// The index is passed unchanged to NewItem and Insert and is not range-checked here.
        /// </summary>
        public TextItem(CollectionTextItems textRegionCollection, int index)
            : base(textRegionCollection.DomItem.Parent, IntPtr.Zero)
        {
            Initialize(textRegionCollection, index);
        }
        #endregion
        #region Properties
		
        public string Contents
		{
			get
			{
				return GetProperty("Contents");
			}
			set
			{
				SetProperty("Contents", value);
			}
		}

        /// <summary>
        /// Returns null when the engine lacks the object; otherwise the new formatter wrapper goes
        /// through Helper.SafeFormatterCast before it is returned.
        /// </summary>
        public PropertyOutputFormatterBase OutputFormatter
        {
            get
            {
                try
                {
                    return Helper.SafeFormatterCast(new PropertyOutputFormatterBase(GetObject("OutputFormatter", true)));
                }
                catch (LL_UnknownProperty_Exception)
                {
                    return null;
                }
            }
        }

        public string Size
		{
			get
			{
				return GetProperty("Size");
			}
			set
			{
				SetProperty("Size", value);
			}
		}

        public string Condition
		{
			get
			{
				return GetProperty("Condition");
			}
			set
			{
				SetProperty("Condition", value);
			}
		}

        public string Rotation
		{
			get
			{
				return GetProperty("Rotation");
			}
			set
			{
				SetProperty("Rotation", value);
			}
        }

		/// <summary>
		/// A new PropertyTextItemBackground is built on every read, so two reads give distinct
		/// wrapper instances; Font and Position do the same.
		/// </summary>
		public PropertyTextItemBackground Background
        {
            get
            {
                return new PropertyTextItemBackground(GetObject("Background", true));
            }
        }

		public PropertyFontExt Font
        {
            get
            {
                return new PropertyFontExt(GetObject("Font", true));
            }
        }

		public PropertyPosition Position
        {
            get
            {
                return new PropertyPosition(GetObject("Position", true));
            }
        }
        #endregion
    }
}
