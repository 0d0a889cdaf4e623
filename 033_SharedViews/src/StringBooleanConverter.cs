/*
 * Converts a string to true when it is non-empty and false when it is null or empty; ConvertBack
 * always returns null.
 */
#region Namespaces
using System;
using System.Globalization;
using System.Windows.Data;
#endregion // Namespaces

namespace SharedViews
{
  class StringBooleanConverter : IValueConverter
  {
    public object Convert(
      object value,
      Type targetType,
      object parameter,
      CultureInfo culture)
    {
      var str = (string)value;
      return !string.IsNullOrEmpty(str);
    }

    public object ConvertBack(
      object value,
      Type targetType,
      object parameter,
      CultureInfo culture)
    {
      return null;
    }
  }
}
