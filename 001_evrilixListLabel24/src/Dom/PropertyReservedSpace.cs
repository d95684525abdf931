/*
 * Wraps the four margins of a reserved space as strings, and Set writes all four from integers in
 * a single call.
 */
namespace evrilix.ListLabel24.Dom
{
  public class PropertyReservedSpace : DomItem
  {
    internal PropertyReservedSpace(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }

    /// <summary>
    /// Writes Left, Top, Right and Bottom in that order, as four separate property writes. For
    /// example, Set(10, 20, 30, 40) stores "10", "20", "30" and "40".
    /// </summary>
    public void Set(int left, int top, int right, int bottom)
    {
      Left = left.ToString();
      Top = top.ToString();
      Right = right.ToString();
      Bottom = bottom.ToString();
    }

    public string Left
    {
      get
      {
        return GetProperty("Left");
      }
      set
      {
        SetProperty("Left", value);
      }
    }

    public string Top
    {
      get
      {
        return GetProperty("Top");
      }
      set
      {
        SetProperty("Top", value);
      }
    }

    public string Right
    {
      get
      {
        return GetProperty("Right");
      }
      set
      {
        SetProperty("Right", value);
      }
    }

    public string Bottom
    {
      get
      {
        return GetProperty("Bottom");
      }
      set
      {
        SetProperty("Bottom", value);
      }
    }
  }
}
