/*
 * One-way WPF converter that turns a TakenSpaceRange into its PercentBound. It falls back to the
 * first, default range when the value is null or of another type. Converting back returns
 * UnsetValue, so the binding source is never updated.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace RevitAccelerator.UI.Helpers.Convertors
{
    public class ProgressBarColorConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as TakenSpaceRange ?? TakenSpaceRange.GetDefault()).PercentBound;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
