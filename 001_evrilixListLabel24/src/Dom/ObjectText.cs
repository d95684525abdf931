namespace evrilix.ListLabel24.Dom
{
    /// <summary>
    /// A text object of a project page; each paragraph is one text line.
    /// </summary>
    public class ObjectText : ObjectBase
    {
        private CollectionParagraphs paragraphs;

        internal ObjectText(DomItem item) : base(item)
        {
        }

        public ObjectText(CollectionObjects objectCollection) : base(objectCollection, "Text")
        {
        }

        public CollectionParagraphs Paragraphs
        {
            get
            {
                if (paragraphs == null)
                {
                    paragraphs = new CollectionParagraphs(GetObject("Paragraphs", true));
                    paragraphs.InitializeList();
                }

                return paragraphs;
            }
        }
    }
}
