using System;

namespace evrilix.ListLabel24.Dom
{
    /// <summary>
    /// A line of a table: its fields are printed side by side. The creating constructor adds a new
    /// line at the end of the line collection.
    /// </summary>
    public abstract class TableLineBase : DomItem
    {
        private CollectionTableFieldBases fields;

        internal TableLineBase(DomItem item) : base(item.Parent, item.Handle)
        {
        }

        internal TableLineBase(CollectionTableLinesBase lineCollection) : base(lineCollection.DomItem.Parent, IntPtr.Zero)
        {
            int index = lineCollection.Count;
            DomItem item = lineCollection.NewItem(index, "");
            domHandle = item.Handle;
            lineCollection.Insert(index, this);
        }

        public string Name
        {
            get
            {
                return GetProperty("Name");
            }
            set
            {
                SetProperty("Name", value);
            }
        }

        /// <summary>
        /// The formula that decides whether the line is printed.
        /// </summary>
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

        /// <summary>
        /// The fields (cells) of the line.
        /// </summary>
        public CollectionTableFieldBases Fields
        {
            get
            {
                if (fields == null)
                {
                    fields = new CollectionTableFieldBases(GetObject("Fields", true));
                    fields.InitializeList();
                }

                return fields;
            }
        }
    }

    /// <summary>
    /// A header line of a table.
    /// </summary>
    public class TableLineHeader : TableLineBase
    {
        internal TableLineHeader(DomItem item) : base(item)
        {
        }

        public TableLineHeader(CollectionTableLinesHeader lineCollection) : base(lineCollection)
        {
        }
    }

    /// <summary>
    /// A data line of a table.
    /// </summary>
    public class TableLineData : TableLineBase
    {
        internal TableLineData(DomItem item) : base(item)
        {
        }

        public TableLineData(CollectionTableLinesData lineCollection) : base(lineCollection)
        {
        }
    }

    /// <summary>
    /// A footer line of a table.
    /// </summary>
    public class TableLineFooter : TableLineBase
    {
        internal TableLineFooter(DomItem item) : base(item)
        {
        }

        public TableLineFooter(CollectionTableLinesFooter lineCollection) : base(lineCollection)
        {
        }
    }

    /// <summary>
    /// A group header line of a table.
    /// </summary>
    public class TableLineGroupHeader : TableLineBase
    {
        internal TableLineGroupHeader(DomItem item) : base(item)
        {
        }

        public TableLineGroupHeader(CollectionTableLinesGroupHeader lineCollection) : base(lineCollection)
        {
        }
    }

    /// <summary>
    /// A group footer line of a table.
    /// </summary>
    public class TableLineGroupFooter : TableLineBase
    {
        internal TableLineGroupFooter(DomItem item) : base(item)
        {
        }

        public TableLineGroupFooter(CollectionTableLinesGroupFooter lineCollection) : base(lineCollection)
        {
        }
    }
}
