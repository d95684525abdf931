/*
 * Y axis that adds the chart rows collection to PropertyCategoryAxis.
 */
namespace evrilix.ListLabel24.Dom
{
  public class PropertyCategoryAxisY : PropertyCategoryAxis
  {
    internal PropertyCategoryAxisY(DomItem item)
      : base(item)
    {
    }

    public CollectionChartRows Rows
    {
      get
      {
        // Each read builds and initialises a new rows collection; nothing is cached between calls.
        var coll = new CollectionChartRows(GetObject("Rows", true));
        coll.InitializeList();
        return coll;
      }
    }
  }
}
