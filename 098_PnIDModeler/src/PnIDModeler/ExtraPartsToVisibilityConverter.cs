/*
 * Turns a boolean extra-parts flag into a visibility, the reverse of the connectivity converter.
 * True shows the element, and false hides it but keeps its layout space.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PnIDModeler
{
    public class ExtraPartsToVisibilityConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType,
            Object parameter, CultureInfo culture)
        {
            // The unboxing cast throws if the value is null or is not a boolean.
            var hasExtraParts = (bool)value;
            return (hasExtraParts ? Visibility.Visible : Visibility.Hidden);
        }

        public Object ConvertBack(Object value, Type targetType,
            Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
