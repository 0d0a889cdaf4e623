/*
 * Lets a list of DataGrid column widths be written as one comma-separated string and turned back
 * into a list. The attribute on the list type ties it to the converter, which splits the string
 * and parses each piece with one shared DataGridLengthConverter, then formats each item and joins
 * them with commas for the reverse.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;

namespace BIM.Numbering.UI.Partitioning
{
  [TypeConverter(typeof(DataGridLengthListConverter))]
  public class DataGridLengthList : List<DataGridLength>
  {
  }

  public class DataGridLengthListConverter : TypeConverter
  {
    private readonly DataGridLengthConverter _dataConverter = new DataGridLengthConverter();

    public override bool CanConvertFrom(ITypeDescriptorContext typeDescriptorContext, Type sourceType)
    {
      return Type.GetTypeCode(sourceType) == TypeCode.String ||
        base.CanConvertFrom(typeDescriptorContext, sourceType);
    }

    public override bool CanConvertTo(ITypeDescriptorContext typeDescriptorContext, Type destinationType)
    {
      return destinationType == typeof(string) || base.CanConvertTo(typeDescriptorContext, destinationType);
    }

    public override object ConvertFrom(ITypeDescriptorContext typeDescriptorContext, CultureInfo cultureInfo, object value)
    {
      // Non-string input goes to the base converter, which throws unless it supports that type.
      if (!(value is string stringValue))
      {
        return base.ConvertFrom(typeDescriptorContext, cultureInfo, value);
      }

      var lengthList = new DataGridLengthList();
      // For example "100,*" yields a fixed width of 100 followed by one star width.
      var data = stringValue.Split(',');

      foreach (string str in data)
      {
        // The invariant culture goes to parse and format, so a list reads back the same under any
        // culture.
        lengthList.Add((DataGridLength)_dataConverter.ConvertFromString(typeDescriptorContext, CultureInfo.InvariantCulture, str));
      }

      return lengthList;
    }

    public override object ConvertTo(ITypeDescriptorContext typeDescriptorContext, CultureInfo cultureInfo, object value, Type destinationType)
    {
      var lengthList = value as DataGridLengthList;

      // Null, any other list type, or a non-string target falls back to the base converter.
      if (lengthList == null || destinationType != typeof(string))
      {
        return base.ConvertTo(typeDescriptorContext, cultureInfo, value, destinationType);
      }

      // Commas join the invariant-formatted widths, so the output parses back through ConvertFrom.
      return string.Join(",", lengthList.Select(data => _dataConverter.ConvertToString(typeDescriptorContext, CultureInfo.InvariantCulture, data)).ToArray());
    }
  }
}
