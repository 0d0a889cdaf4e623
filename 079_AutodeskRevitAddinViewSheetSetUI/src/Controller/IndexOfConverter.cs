using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using Autodesk.Revit.Addin.ViewSheetSetUI.Model;

namespace Autodesk.Revit.Addin.ViewSheetSetUI.Controller
{
  /// <summary>
  /// The IndexOfConverter class 
  /// implements an IMultiValueConverter 
  /// to display a positive 1-based index 
  /// for an item with respect to a list of items.
  /// </summary>
  public class IndexOfConverter <T>: IMultiValueConverter
  {
    /// <summary>
    /// Converts a datum into a 1-based index of an item with respect to a list of items.
    /// The first value is an item to find the 1-based index of.
    /// The second value is a list of items.
    /// The first item is searched for within the list of items.
    /// </summary>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      if (values != null && 
          values.Length >= 2 && 
          values[0] is T &&
          values[1] is IList<T>)
      {
        T value = (T)values[0];
        IList<T> container = (IList<T>)values[1];
        if (value != null && container != null && container.Any())
        {
          // The parameter names a bool property; items where it is false or not bool are left out
          // of the count, so hidden items take no number.
          if (parameter != null && parameter is string)
          {
            // Filter container by ignoring items that have parameterName property with a value of false
            string parameterName = (string)parameter;
            PropertyInfo parameterProperty = typeof(T).GetProperty(parameterName);
            if (parameterProperty != null)
            {
              // Example: with items A, B, C where only B is false, C shows "2".
              container = container.Where(other => parameterProperty.GetValue(other) is bool ? (bool)parameterProperty.GetValue(other) : false).ToList();
            }
          }

          // An item filtered out or absent yields an empty string rather than a number.
          if (container.Contains(value))
          {
            return (container.IndexOf(value) + 1).ToString();
          }
        }
      }
      return String.Empty;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
