/*
 * Decides whether a "check all" action should be enabled. It takes a nullable bool and a
 * collection of ViewEntity items, and returns true only when that state is not already true and at
 * least one entry is visible.
 */
using Autodesk.Revit.Addin.ViewSheetSetUI.Model;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Autodesk.Revit.Addin.ViewSheetSetUI.Controller
{
  public class CanCheckAllConverter : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (values != null && values.Length >= 2)
      {
        if ((values[0] is bool || values[0] == null) && 
            (values[1] is ObservableCollection<ViewEntity>))
        {
          bool? all = (bool?)values[0];
          ObservableCollection<ViewEntity> views = (ObservableCollection<ViewEntity>)values[1];

          // False or null (indeterminate) both count as not all checked. Example: null with one
          // visible view gives true; true gives false.
          return (all != true) && views.Where(v => v.Visible).Any();
        }
      }
      return false;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
