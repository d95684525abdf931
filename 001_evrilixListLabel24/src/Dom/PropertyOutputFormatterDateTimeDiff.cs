/*
 * Formatter for date differences, stored under the type code "DATEDIFF", that exposes a single
 * format type read and written as "DATEDIFF.FormatType".
 */
namespace evrilix.ListLabel24.Dom
{
  public class PropertyOutputFormatterDateTimeDiff : PropertyOutputFormatterBase
  {
    public PropertyOutputFormatterDateTimeDiff(PropertyOutputFormatterBase item)
      : base("DATEDIFF", item)
    {

    }

    public string FormatType
    {
      get
      {
        return GetProperty(FormatterType + ".FormatType");
      }
      set
      {
        SetProperty(FormatterType + ".FormatType", value);
      }
    }
  }
}
