/*
 * Exposes the table line collections for data, header, group header, group footer and footer. Each
 * collection is created on first access, initialised once and then cached in its field. Every
 * collection except Data turns LL_UnknownProperty_Exception into a null result.
 */
namespace evrilix.ListLabel24.Dom
{
  public class PropertyTableLines : DomItem
  {
    internal PropertyTableLines(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }

    /// <summary>
    /// Null means "not yet loaded"; once a getter succeeds, later reads return the same instance
    /// instead of fetching again.
    /// </summary>
    private CollectionTableLinesData dataLineCollection = null;
    private CollectionTableLinesHeader headerLineCollection = null;
    private CollectionTableLinesGroupHeader groupHeaderLineCollection = null;
    private CollectionTableLinesGroupFooter groupFooterLineCollection = null;
    private CollectionTableLinesFooter footerLineCollection = null;

    public CollectionTableLinesData Data
    {
      get
      {
        // Data has no catch, so an unknown "Data" object throws, and the field stays null until an
        // access succeeds.
        if(dataLineCollection == null)
        {
          dataLineCollection = new CollectionTableLinesData(GetObject("Data", true));
          dataLineCollection.InitializeList();
        }
        return dataLineCollection;
      }
    }

    public CollectionTableLinesHeader Header
    {
      get
      {
        // If GetObject throws, the field is never assigned, so null is returned and the next
        // access tries again.
        try
        {
          if(headerLineCollection == null)
          {
            headerLineCollection = new CollectionTableLinesHeader(GetObject("Header", true));
            headerLineCollection.InitializeList();
          }
          return headerLineCollection;
        }
        catch(LL_UnknownProperty_Exception)
        {
          return null;
        }
      }
    }

    public CollectionTableLinesGroupHeader GroupHeader
    {
      get
      {
        try
        {
          if(groupHeaderLineCollection == null)
          {
            groupHeaderLineCollection = new CollectionTableLinesGroupHeader(GetObject("GroupHeader", true));
            groupHeaderLineCollection.InitializeList();
          }
          return groupHeaderLineCollection;
        }
        catch(LL_UnknownProperty_Exception)
        {
          return null;
        }
      }
    }

    public CollectionTableLinesGroupFooter GroupFooter
    {
      get
      {
        try
        {
          if(groupFooterLineCollection == null)
          {
            groupFooterLineCollection = new CollectionTableLinesGroupFooter(GetObject("GroupFooter", true));
            groupFooterLineCollection.InitializeList();
          }
          return groupFooterLineCollection;
        }
        catch(LL_UnknownProperty_Exception)
        {
          return null;
        }
      }
    }

    public CollectionTableLinesFooter Footer
    {
      get
      {
        try
        {
          if(footerLineCollection == null)
          {
            footerLineCollection = new CollectionTableLinesFooter(GetObject("Footer", true));
            footerLineCollection.InitializeList();
          }
          return footerLineCollection;
        }
        catch(LL_UnknownProperty_Exception) { }
        // Reached only after the catch swallows the exception, since a successful path returns
        // inside the try.
        return null;
      }
    }
  }
}
