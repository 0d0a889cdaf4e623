/*
 * Decides whether a "check none" action should be enabled. It takes a nullable bool and a
 * ViewEntity collection, and answers true only when the flag is not already false and some entry
 * is visible. Inputs of any other type yield false.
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
  public class CanCheckNoneConverter : IMultiValueConverter
    {
      public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
        if (values != null && values.Length >= 2)
        {
          if ((values[0] is bool || values[0] == null) &&
              (values[1] is ObservableCollection<ViewEntity>))
          {
            bool? none = (bool?)values[0];
            ObservableCollection<ViewEntity> views = (ObservableCollection<ViewEntity>)values[1];

            // True or null both pass the first test. Example: null with one visible view gives
            // true; false gives false whatever the views are.
            return (none != false) && views.Where(v => v.Visible).Any();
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
