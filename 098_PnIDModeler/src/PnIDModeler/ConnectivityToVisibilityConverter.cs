/*
 * Turns a boolean connectivity flag into a visibility for one-way bindings. True hides the element
 * but keeps its layout space, and false shows it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PnIDModeler
{
    public class ConnectivityToVisibilityConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType,
            Object parameter, CultureInfo culture)
        {
            // The unboxing cast throws if the value is null or is not a boolean.
            var hasConnectivity = (bool)value;
            return (hasConnectivity ? Visibility.Hidden : Visibility.Visible);
        }

        public Object ConvertBack(Object value, Type targetType,
            Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
