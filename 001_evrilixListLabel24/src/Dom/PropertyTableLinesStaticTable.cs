/*
 * Static-table line container that exposes only the data line collection, loaded lazily and
 * cached.
 */
namespace evrilix.ListLabel24.Dom
{
  public class PropertyTableLinesStaticTable : DomItem
  {
    private CollectionTableLinesData dataLineCollection = null;

    internal PropertyTableLinesStaticTable(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }

    public CollectionTableLinesData Data
    {
      get
      {
        // The collection is built and InitializeList is called once; after that the cached
        // instance is returned.
        if(dataLineCollection == null)
        {
          dataLineCollection = new CollectionTableLinesData(GetObject("Data", true));
          dataLineCollection.InitializeList();
        }
        return dataLineCollection;
      }
    }
  }
}
