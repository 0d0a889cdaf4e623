/*
 * Turns a bool into Visible or Collapsed for one-way bindings, with an optional parameter that
 * flips the mapping.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace Autodesk.Revit.WPFFramework.Converters
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BoolToVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members
        /// <summary>
        /// The value must be a bool; the flip applies only when the parameter equals the exact
        /// string "True", so "true" or a boxed bool true keeps the normal mapping.
        /// </summary>
        public object Convert(object value, Type targetType, 
                              object parameter, CultureInfo culture)
        {
            // The converter returns Visibility.Collapsed if false and 
            // Visibility.Visible if true; the parameter "True" inverts this.
            if((parameter!=null) && parameter.Equals("True"))
                return ((bool)value == true ? Visibility.Collapsed : Visibility.Visible);
            else 
                return ((bool)value == true ? Visibility.Visible : Visibility.Collapsed);
        }
        public object ConvertBack(object value, Type targetType, 
                              object parameter, CultureInfo culture)
        {
            // A Visibility can't be turned back into a bool, so a two-way binding fails here.
            throw new NotSupportedException();
        }
        #endregion
    }
}
