using System;

namespace evrilix.ListLabel24.Dom
{
    /// <summary>
    /// A data row of a chart axis. The creating constructor adds a new row at the end of the
    /// collection.
    /// </summary>
    public class ChartRow : DomItem
    {
        internal ChartRow(DomItem item) : base(item.Parent, item.Handle)
        {
        }

        public ChartRow(CollectionChartRows chartRowCollection) : base(chartRowCollection.DomItem.Parent, IntPtr.Zero)
        {
            int index = chartRowCollection.Count;
            DomItem item = chartRowCollection.NewItem(index, "");
            domHandle = item.Handle;
            chartRowCollection.Insert(index, this);
        }
    }
}
