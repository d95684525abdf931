/*
 * Radar-chart Y axis on the shared axis base. It adds tolerant sorting, a label object and the
 * chart rows collection.
 */
namespace evrilix.ListLabel24.Dom
{
  public class PropertyCategoryAxisYRadar : PropertyCategoryAxisBase
  {
    internal PropertyCategoryAxisYRadar(DomItem item)
      : base(item)
    {
    }

    public string Sorted
    {
      get
      {
        try
        {
          return GetProperty("Sorted");
        }
        catch(LL_UnknownProperty_Exception)
        {
          return string.Empty;
        }
      }
      set
      {
        // Writes to an unknown "Sorted" property are dropped without error.
        try
        {
          SetProperty("Sorted", value);
        }
        catch(LL_UnknownProperty_Exception)
        {
        }
      }
    }

    public PropertyChartLabel Label
    {
      get
      {
        return new PropertyChartLabel(GetObject("Label", true));
      }
    }

    public CollectionChartRows Rows
    {
      get
      {
        // A new collection is created and InitializeList is called on every access, so two reads
        // do not share one instance.
        var coll = new CollectionChartRows(GetObject("Rows", true));
        coll.InitializeList();
        return coll;
      }
    }
  }
}
