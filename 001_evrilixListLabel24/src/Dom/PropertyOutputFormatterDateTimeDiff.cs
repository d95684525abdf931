namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// Formatter type string "DATEDIFF" for date and time differences.
  /// </summary>
  public class PropertyOutputFormatterDateTimeDiff : PropertyOutputFormatterBase
  {
    public PropertyOutputFormatterDateTimeDiff(PropertyOutputFormatterBase item)
      : base("DATEDIFF", item)
    {

    }

    /// <summary>
    /// The public name is FormatType, but it reads and writes the "FormatTemplate" property.
    /// </summary>
    public string FormatType
    {
      get
      {
        return GetProperty(FormatterType + ".FormatTemplate");
      }
      set
      {
        SetProperty(FormatterType + ".FormatTemplate", value);
      }
    }
  }
}
