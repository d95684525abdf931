/*
 * Models the output formatter of a value as a base wrapper plus one subclass per formatter type.
 * The constructors write a type code such as "DOUBLE" or "DATE" into FormatterType. Most typed
 * properties read and write "<type>.<name>" keys, so the same accessors serve any type code stored
 * on the object. GenerateCode walks the public properties by reflection and emits a statement for
 * each formatter property whose value is not at its default. CopyFrom first brings the formatter
 * type in line with the source and then defers the copy to the typed wrapper returned by
 * Helper.SafeFormatterCast.
 */
using System.Collections;
using System.CodeDom;
using System.Reflection;
using evrilix.ListLabel24.ListLabelCodeDom;

namespace evrilix.ListLabel24.Dom
{
  public class PropertyOutputFormatterBase : DomItem
  {
    /// <summary>
    /// Writes the type code only when the stored one differs. For example, wrapping an object that
    /// already holds "DOUBLE" as a double formatter makes no write.
    /// </summary>
    internal PropertyOutputFormatterBase(string formatterType, DomItem item)
      : base(item.Parent, item.Handle)
    {
      if(FormatterType != formatterType)
        FormatterType = formatterType;
    }

    /// <summary>
    /// Wraps the object without touching its formatter type; this is the form
    /// Helper.SafeFormatterCast is handed elsewhere.
    /// </summary>
    internal PropertyOutputFormatterBase(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }

    internal string FormatterType
    {
      get
      {
        return GetProperty("FormatterType");
      }
      set
      {
        SetProperty("FormatterType", value);
      }
    }

    internal override void GenerateCode(CodeMemberMethod method, string prefix, Hashtable objectNames)
    {
      // An empty type or "GENERIC" produces no code at all, not even the variable declaration.
      if(!string.IsNullOrEmpty(FormatterType) && FormatterType != "GENERIC")
      {
        string name = ListLabelCodeDomHelper.GetObjectName(this, ref objectNames, true);

        CodeVariableDeclarationStatement objDecl = ListLabelCodeDomHelper.DeclareVariables(ToString(), name, prefix, null);
        method.Statements.Add(objDecl);

        // Reflection covers the properties of the runtime subclass, so a currency formatter is
        // visited for its own members as well as the inherited double ones.
        foreach(PropertyInfo pi in GetType().GetProperties())
        {
          // Builds the prefixed key; for a DOUBLE formatter, CountOfDecimals becomes
          // "DOUBLE.CountOfDecimals".
          string propName = FormatterType + "." + pi.Name;

          if(PropertyExists(propName) || ObjectExists(propName))
          {
            // Read-only or write-only properties are skipped, because the emitted code must both
            // read the current value and assign it.
            if(pi.CanWrite && pi.CanRead)
            {
              try
              {
                // Keys that exist only as objects pass the outer check but emit nothing, since
                // only plain properties are written here.
                if(PropertyExists(propName))
                {
                  // A property still at its default value is left out, so the generated code sets
                  // only the values that were changed.
                  if(PropertyHasDefaultValue(propName))
                    continue;

                  object propValue = pi.GetValue(this, null);

                  ListLabelCodeDomHelper.WriteValue(method, pi, propValue, name);
                }
              }
              catch(TargetInvocationException)
              {
                // GetValue wraps a throwing getter in TargetInvocationException. A string property
                // that fails is skipped, while a failure in any other property type is rethrown.
                if(pi.PropertyType == typeof(string))
                  continue;

                throw;
              }
            }
          }
        }
      }
    }

    public override void CopyFrom(DomItem source)
    {
      // When the runtime types differ, the source's formatter type is written here first, and only
      // then is this item passed to Helper.SafeFormatterCast, whose result performs the copy. The
      // source must be a PropertyOutputFormatterBase, or the "as" cast yields null and reading
      // FormatterType throws.
      if(!Helper.ObjectsAreOfEqualType(source, this))
      {
        FormatterType = (source as PropertyOutputFormatterBase).FormatterType;
        Helper.SafeFormatterCast(this).CopyFrom(source);
      }
      else
      {
        base.CopyFrom(source);
      }
    }
  }

  /// <summary>
  /// Number formatter for the "DOUBLE" type. Its settings are keyed under the current
  /// FormatterType, so the currency subclass reuses them under "CURRENCY".
  /// </summary>
  public class PropertyOutputFormatterDouble : PropertyOutputFormatterBase
  {
    public PropertyOutputFormatterDouble(PropertyOutputFormatterBase item)
      : this("DOUBLE", item)
    {
    }

    /// <summary>
    /// Lets subclasses pass their own type code while inheriting the double accessors.
    /// </summary>
    internal PropertyOutputFormatterDouble(string formatterType, DomItem item)
      : base(formatterType, item)
    {
    }

    public string ForceSign
    {
      get
      {
        // Unlike the other members, ForceSign uses the unprefixed name "ForceSign". An unknown
        // name reads as an empty string and drops writes.
        try
        {
          return GetProperty("ForceSign");
        }
        catch(LL_UnknownProperty_Exception)
        {
          return string.Empty;
        }
      }
      set
      {
        try
        {
          SetProperty("ForceSign", value);
        }
        catch(LL_UnknownProperty_Exception)
        {
        }
      }
    }

    public string CountOfDecimals
    {
      get
      {
        return GetProperty(FormatterType + ".CountOfDecimals");
      }
      set
      {
        SetProperty(FormatterType + ".CountOfDecimals", value);
      }
    }

    public string DecimalSeparatorCharType
    {
      get
      {
        return GetProperty(FormatterType + ".DecimalSeparatorCharType");
      }
      set
      {
        SetProperty(FormatterType + ".DecimalSeparatorCharType", value);
      }
    }

    public string EmptyStringIfZero
    {
      get
      {
        return GetProperty(FormatterType + ".EmptyStringIfZero");
      }
      set
      {
        SetProperty(FormatterType + ".EmptyStringIfZero", value);
      }
    }

    public string ForceZeroBeforeDecimalSeparator
    {
      get
      {
        return GetProperty(FormatterType + ".ForceZeroBeforeDecimalSeparator");
      }
      set
      {
        SetProperty(FormatterType + ".ForceZeroBeforeDecimalSeparator", value);
      }
    }

    public string NegativeFormatType
    {
      get
      {
        return GetProperty(FormatterType + ".NegativeFormatType");
      }
      set
      {
        SetProperty(FormatterType + ".NegativeFormatType", value);
      }
    }

    public string ThousandsSeparatorCharType
    {
      get
      {
        return GetProperty(FormatterType + ".ThousandsSeparatorCharType");
      }
      set
      {
        SetProperty(FormatterType + ".ThousandsSeparatorCharType", value);
      }
    }

    public string ExponentialFormat
    {
      get
      {
        return GetProperty(FormatterType + ".ExponentialFormat");
      }
      set
      {
        SetProperty(FormatterType + ".ExponentialFormat", value);
      }
    }

    public string Unit
    {
      get
      {
        // Checks existence first, so a formatter without "<type>.Unit" yields an empty string
        // instead of calling GetProperty.
        if(!PropertyExists(FormatterType + ".Unit"))
          return string.Empty;

        return GetProperty(FormatterType + ".Unit");
      }
      set
      {
        SetProperty(FormatterType + ".Unit", value);
      }
    }

    /// Unterdrückt die nachgestellten Nullen
    public string RemoveTrailingZeroes
    {
      get
      {
        // Uses the same existence check as Unit: an empty string is returned when the key is
        // missing.
        if(!PropertyExists(FormatterType + ".RemoveTrailingZeroes"))
          return string.Empty;

        return GetProperty(FormatterType + ".RemoveTrailingZeroes");
      }
      set
      {
        SetProperty(FormatterType + ".RemoveTrailingZeroes", value);
      }
    }
  }

  /// <summary>
  /// Currency formatter stored as "CURRENCY". It inherits the double accessors, which therefore
  /// read keys such as "CURRENCY.CountOfDecimals", and it adds a currency symbol and a positive
  /// format type.
  /// </summary>
  public class PropertyOutputFormatterCurrency : PropertyOutputFormatterDouble
  {
    public PropertyOutputFormatterCurrency(PropertyOutputFormatterBase item)
      : base("CURRENCY", item)
    {
    }

    public string CurrencySymbol
    {
      get
      {
        return GetProperty(FormatterType + ".CurrencySymbol");
      }
      set
      {
        SetProperty(FormatterType + ".CurrencySymbol", value);
      }
    }

    public string PositiveFormatType
    {
      get
      {
        return GetProperty(FormatterType + ".PositiveFormatType");
      }
      set
      {
        SetProperty(FormatterType + ".PositiveFormatType", value);
      }
    }

    /// <summary>
    /// Hides the inherited Unit, always reads as empty and ignores writes. Being "new" rather than
    /// an override, it applies only through a PropertyOutputFormatterCurrency reference; through a
    /// PropertyOutputFormatterDouble reference the inherited Unit runs.
    /// </summary>
    public new string Unit
    {
      get
      {
        return string.Empty;
      }
      set
      {
        return;
      }
    }
  }

  /// <summary>
  /// Date formatter stored as "DATE", with a format template and a format type keyed under the
  /// formatter type.
  /// </summary>
  public class PropertyOutputFormatterDate : PropertyOutputFormatterBase
  {
    public PropertyOutputFormatterDate(PropertyOutputFormatterBase item)
      : base("DATE", item)
    {
    }


    public string FormatTemplate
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

    public override bool PropertyExists(string propertyName)
    {
      // The bare names "FormatTemplate" and "FormatType" are reported as existing without asking
      // the base; every other name, including prefixed ones, goes to the base check.
      if(propertyName == "FormatTemplate" || propertyName == "FormatType")
        return true;

      return base.PropertyExists(propertyName);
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

  /// <summary>
  /// Plain wrapper for the date or time half of a date-time formatter. Its keys carry no type
  /// prefix, because the sub-object is already fetched under the prefixed path.
  /// </summary>
  public class PropertyDateTimeFormat : DomItem
  {
    public PropertyDateTimeFormat(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }

    public string FormatTemplate
    {
      get
      {
        return GetProperty("FormatTemplate");
      }
      set
      {
        SetProperty("FormatTemplate", value);
      }
    }

    public string FormatType
    {
      get
      {
        return GetProperty("FormatType");
      }
      set
      {
        SetProperty("FormatType", value);
      }
    }
  }

  /// <summary>
  /// Time formatter stored as "TIME", with a custom template and a predefined format type read
  /// under "TIME.".
  /// </summary>
  public class PropertyOutputFormatterTime : PropertyOutputFormatterBase
  {
    public PropertyOutputFormatterTime(PropertyOutputFormatterBase item)
      : base("TIME", item)
    {
    }

    /// <summary>
    /// Benutzerdefinierte Zeitformatvorlage
    /// </summary>
    public string FormatTemplate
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

    /// <summary>
    /// Vordefiniertes Zeitformat
    /// </summary>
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

  /// <summary>
  /// Date-time formatter stored as "DATETIME". Its date and time parts are nested objects, and the
  /// separator and time position are strings.
  /// </summary>
  public class PropertyOutputFormatterDateTime : PropertyOutputFormatterBase
  {
    public PropertyOutputFormatterDateTime(PropertyOutputFormatterBase item)
      : base("DATETIME", item)
    {
    }

    public PropertyDateTimeFormat Date
    {
      get
      {
        // Fetches "DATETIME.Date" and returns a new wrapper on each call; Time below fetches
        // "DATETIME.Time" the same way.
        return new PropertyDateTimeFormat(GetObject(FormatterType + ".Date", true));
      }
    }

    public PropertyDateTimeFormat Time
    {
      get
      {
        return new PropertyDateTimeFormat(GetObject(FormatterType + ".Time", true));
      }
    }

    public string Separator
    {
      get
      {
        return GetProperty(FormatterType + ".Separator");
      }
      set
      {
        SetProperty(FormatterType + ".Separator", value);
      }
    }

    public string TimeAtLeft
    {
      get
      {
        return GetProperty(FormatterType + ".TimeAtLeft");
      }
      set
      {
        SetProperty(FormatterType + ".TimeAtLeft", value);
      }
    }
  }

  /// <summary>
  /// Percentage formatter stored as "PERCENTAGE". It repeats the numeric settings of the double
  /// formatter, since it derives from the base and not from PropertyOutputFormatterDouble.
  /// </summary>
  public class PropertyOutputFormatterPercentage : PropertyOutputFormatterBase
  {
    public PropertyOutputFormatterPercentage(PropertyOutputFormatterBase item)
      : base("PERCENTAGE", item)
    {
    }

    public string ForceSign
    {
      get
      {
        // ForceSign and MultiplyBy100 use unprefixed names and tolerate unknown ones, returning an
        // empty string and dropping writes.
        try
        {
          return GetProperty("ForceSign");
        }
        catch(LL_UnknownProperty_Exception)
        {
          return string.Empty;
        }
      }
      set
      {
        try
        {
          SetProperty("ForceSign", value);
        }
        catch(LL_UnknownProperty_Exception)
        {
        }
      }
    }

    public string MultiplyBy100
    {
      get
      {
        try
        {
          return GetProperty("MultiplyBy100");
        }
        catch(LL_UnknownProperty_Exception)
        {
          return string.Empty;
        }
      }
      set
      {
        try
        {
          SetProperty("MultiplyBy100", value);
        }
        catch(LL_UnknownProperty_Exception)
        {
        }
      }
    }

    public string CountOfDecimals
    {
      get
      {
        // The remaining numeric settings are keyed under the type prefix, for example
        // "PERCENTAGE.CountOfDecimals".
        return GetProperty(FormatterType + ".CountOfDecimals");
      }
      set
      {
        SetProperty(FormatterType + ".CountOfDecimals", value);
      }
    }

    public string DecimalSeparatorCharType
    {
      get
      {
        return GetProperty(FormatterType + ".DecimalSeparatorCharType");
      }
      set
      {
        SetProperty(FormatterType + ".DecimalSeparatorCharType", value);
      }
    }

    public string EmptyStringIfZero
    {
      get
      {
        return GetProperty(FormatterType + ".EmptyStringIfZero");
      }
      set
      {
        SetProperty(FormatterType + ".EmptyStringIfZero", value);
      }
    }

    public string ForceZeroBeforeDecimalSeparator
    {
      get
      {
        return GetProperty(FormatterType + ".ForceZeroBeforeDecimalSeparator");
      }
      set
      {
        SetProperty(FormatterType + ".ForceZeroBeforeDecimalSeparator", value);
      }
    }

    public string NegativeFormatType
    {
      get
      {
        return GetProperty(FormatterType + ".NegativeFormatType");
      }
      set
      {
        SetProperty(FormatterType + ".NegativeFormatType", value);
      }
    }

    public string ThousandsSeparatorCharType
    {
      get
      {
        return GetProperty(FormatterType + ".ThousandsSeparatorCharType");
      }
      set
      {
        SetProperty(FormatterType + ".ThousandsSeparatorCharType", value);
      }
    }
  }

  /// <summary>
  /// Degree formatter stored as "DEGREE". Its settings cover decimals, separators, format type,
  /// input data type and whether empty parts are omitted, all keyed under "DEGREE.".
  /// </summary>
  public class PropertyOutputFormatterDegree : PropertyOutputFormatterBase
  {
    public PropertyOutputFormatterDegree(PropertyOutputFormatterBase item)
      : base("DEGREE", item)
    {
    }

    public string CountOfDecimals
    {
      get
      {
        return GetProperty(FormatterType + ".CountOfDecimals");
      }
      set
      {
        SetProperty(FormatterType + ".CountOfDecimals", value);
      }
    }

    public string DecimalSeparatorCharType
    {
      get
      {
        return GetProperty(FormatterType + ".DecimalSeparatorCharType");
      }
      set
      {
        SetProperty(FormatterType + ".DecimalSeparatorCharType", value);
      }
    }

    public string EmptyStringIfZero
    {
      get
      {
        return GetProperty(FormatterType + ".EmptyStringIfZero");
      }
      set
      {
        SetProperty(FormatterType + ".EmptyStringIfZero", value);
      }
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

    public string InputDataType
    {
      get
      {
        return GetProperty(FormatterType + ".InputDataType");
      }
      set
      {
        SetProperty(FormatterType + ".InputDataType", value);
      }
    }

    public string OmitEmptyParts
    {
      get
      {
        return GetProperty(FormatterType + ".OmitEmptyParts");
      }
      set
      {
        SetProperty(FormatterType + ".OmitEmptyParts", value);
      }
    }
  }
}
