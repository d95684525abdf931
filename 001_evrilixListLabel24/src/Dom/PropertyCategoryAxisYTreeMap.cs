/*
 * Tree-map Y axis on the shared axis base. It exposes the rows collection together with grid line
 * and maximum entry count objects, and these two become null when the object does not know them.
 */
namespace evrilix.ListLabel24.Dom
{
  public class PropertyCategoryAxisYTreeMap : PropertyCategoryAxisBase
  {
    internal PropertyCategoryAxisYTreeMap(DomItem item)
      : base(item)
    {
    }

    public CollectionChartRows Rows
    {
      get
      {
        // Each read builds and initialises a new rows collection rather than caching one.
        var coll = new CollectionChartRows(GetObject("Rows", true));
        coll.InitializeList();
        return coll;
      }
    }

    public PropertyGridLines GridLines
    {
      get
      {
        try
        {
          return new PropertyGridLines(GetObject("GridLines", true));
        }
        catch(LL_UnknownProperty_Exception)
        {
          return null;
        }
      }
    }

    public PropertyMaxEntryCount MaxEntryCount
    {
      get
      {
        try
        {
          // Null stands for an unknown "MaxEntryCount", so callers must check the result before
          // use.
          return new PropertyMaxEntryCount(GetObject("MaxEntryCount", true));
        }
        catch(LL_UnknownProperty_Exception)
        {
          return null;
        }
      }
    }
  }
}
