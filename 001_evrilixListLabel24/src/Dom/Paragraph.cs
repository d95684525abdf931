using System;

namespace evrilix.ListLabel24.Dom
{
    ///<summary>
    ///In a text item, paragraphs can be used to individually define diferent layout and rendering options for parts of a textual content. A paragraph covers the part of the text that begins at the end of the preceeding paragraph (or the beginning of the text, for the first paragraph) and ends before the next paragraph (or the end of the text, in case the paragraph is the last).
    ///</summary>
    public class Paragraph : DomItem
    {
        #region Constructors

        /// <summary>
        /// Wraps an existing paragraph without creating one.
        /// </summary>
        internal Paragraph(DomItem item)
				: base(item.Parent, item.Handle)
        {}

        /// <summary>
        /// Creates the layout item, adopts its handle and parent, then inserts this wrapper at the
        /// index. Reordering these steps would put a wrapper with a zero handle into the
        /// collection.
        /// </summary>
        protected void Initialize(CollectionParagraphs paragraphCollection, int index)
        {
			DomItem newInstance = paragraphCollection.NewItem(index, "");
			this.domHandle = newInstance.Handle;
			this.internalParentComponent = newInstance.Parent;
            paragraphCollection.Insert(index, this);
        }

        /// <summary>
        /// Appends the paragraph as the last one. Its text span begins where the previous paragraph
        /// ends.
        /// </summary>
        public Paragraph(CollectionParagraphs paragraphCollection)
                : base(paragraphCollection.DomItem.Parent, IntPtr.Zero)
        {
            Initialize(paragraphCollection, paragraphCollection.Count);
        }

        /// <summary>
        /// Inserting at an index moves the paragraphs that follow, so their text spans move as
        /// well.
        /// </summary>
        public Paragraph(CollectionParagraphs paragraphCollection, int index)
            : base(paragraphCollection.DomItem.Parent, IntPtr.Zero)
        {
            Initialize(paragraphCollection, index);
        }
        #endregion
        #region Properties
		
        /// <summary>
        /// All paragraph settings are raw strings, and GetProperty and SetProperty exceptions are
        /// not caught.
        /// </summary>
        public string Adjusted
		{
			get
			{
				return GetProperty("Adjusted");
			}
			set
			{
				SetProperty("Adjusted", value);
			}
		}

        public string Alignment
		{
			get
			{
				return GetProperty("Alignment");
			}
			set
			{
				SetProperty("Alignment", value);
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

		///<summary>
		///Reference to the 'font' object.
		///</summary>
		public PropertyFontExt Font
        {
            get
            {
                // A new wrapper is created on every access.
                return new PropertyFontExt(GetObject("Font", true));
            }
        }

		private CollectionConditionalFormatterItems _conditionalFormatter=null;

		///<summary>
		///Container for the 'conditional_formatter_items'.
		///</summary>
		public CollectionConditionalFormatterItems ConditionalFormatter
        {
            get
            {
                // A wrapper that still has a zero handle returns null instead of querying the
                // layout object.
                if (domHandle == IntPtr.Zero)
                    return null;
                // Created and initialised once, then cached. A null from the handle check is not
                // cached, so a later read can still create the collection.
                if (_conditionalFormatter == null)
                {
                    _conditionalFormatter = new CollectionConditionalFormatterItems(GetObject("ConditionalFormatter", true));
                    // InitializeList must run before the collection is returned, so it shows the
                    // items that already exist.
                    _conditionalFormatter.InitializeList();
                }
                return _conditionalFormatter;
            }
        }

        public string LineSpacing
		{
			get
			{
				return GetProperty("LineSpacing");
			}
			set
			{
				SetProperty("LineSpacing", value);
			}
		}

		///<summary>
		///Reference to the 'wrapping' object.
		///</summary>
		public PropertyParagraphWrapping Wrapping
        {
            get
            {
                // A new wrapper is created per access, and exceptions are not caught.
                return new PropertyParagraphWrapping(GetObject("Wrapping", true));
            }
        }
		///<summary>
		///Container for 'output_formatter' objects. You can use output formatters to define the appearance of variable input depending on the output type — printing, display, print preview, token replacement, as well as in HTML, RTF, and PDF output.
		///</summary>
		///<remarks>
		///Text items normally use the output formatters that are defined in the 'output_formatter' passed to the 'label_set_item' as parameter. You can use the 'output_formatter' element's attributes here to overrule the main settings.
		///</remarks>
		public PropertyOutputFormatterBase OutputFormatter { get { return Helper.SafeFormatterCast(new PropertyOutputFormatterBase(GetObject("OutputFormatter", true))); } }

		/// <summary>
		/// Stored as text. Values are not checked here.
		/// </summary>
		public string OptimizeSpaces
		{
			get
			{
				return GetProperty("OptimizeSpaces");
			}
			set
			{
				SetProperty("OptimizeSpaces", value);
			}
		}

		public string ParagraphSpacing
		{
			get
			{
				return GetProperty("ParagraphSpacing");
			}
			set
			{
				SetProperty("ParagraphSpacing", value);
			}
		}

		public string TabAlignment
		{
			get
			{
				return GetProperty("TabAlignment");
			}
			set
			{
				SetProperty("TabAlignment", value);
			}
		}

		/// <summary>
		/// The position is passed through as a string, with no unit conversion.
		/// </summary>
		public string TabPosition
		{
			get
			{
				return GetProperty("TabPosition");
			}
			set
			{
				SetProperty("TabPosition", value);
			}
		}

		public string Unerasable
		{
			get
			{
				return GetProperty("Unerasable");
			}
			set
			{
				SetProperty("Unerasable", value);
			}
		}
        #endregion
    }
}
