/*
 * WPF binding converter that returns Hidden for non-PartInfoViewModel values and for PipeLines or
 * Unknown rows, and Visible otherwise.
 */
using PnIDModeler.ViewModels;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PnIDModeler
{
    public class StartEndPartVisibilityColorConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType,
            Object parameter, CultureInfo culture)
        {
            PartInfoViewModel partInfo = value as PartInfoViewModel;
            // A null or any other type takes this branch and hides the element rather than
            // throwing.
            if (partInfo == null)
                return Visibility.Hidden;

            // don't show the start and end for pinned line in line report
            if (partInfo.RowType == PartRowType.PipeLines || partInfo.RowType == PartRowType.Unknown)
                return Visibility.Hidden;

            return Visibility.Visible;
        }

        public Object ConvertBack(Object value, Type targetType,
            Object parameter, CultureInfo culture)
        {
            // The converter is one-way only, so a binding that writes back fails here.
            throw new NotSupportedException();
        }
    }
}
