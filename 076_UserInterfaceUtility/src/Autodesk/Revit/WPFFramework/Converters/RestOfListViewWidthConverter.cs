/*
 * Sizes one GridView column to fill the ListView width the other columns leave, less the vertical
 * scroll bar when it shows; returning NaN leaves WPF to auto-size the column. A small extension
 * class reports the computed scroll bar visibility of the ListView's ScrollViewer.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;


namespace Autodesk.Revit.WPFFramework.Converters
{
    public class RestOfListViewWidthConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        /// <summary>
        /// Expects the ListView first and the column second; any other shape gives NaN.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (null == values || values.Length < 2)
            {
                return double.NaN;
            }
            if (!(values[0] is ListView lv && values[1] is GridViewColumn column))
            {
                return double.NaN;
            }

            GridViewColumnCollection columns = (lv.View as GridView).Columns;


            // A zero width, as before layout, or a column outside this view also gives NaN.
            if (lv.ActualWidth > 0 && columns.Contains(column))
            {
                double actualWidth = lv.ActualWidth;
                if (lv.GetComputedVerticalScrollBarVisibility() == Visibility.Visible)
                    actualWidth -= SystemParameters.VerticalScrollBarWidth;

                // Example: width 500 with the bar showing and a bar width of 17, other columns 100
                // and 150, gives 500 - 17 - 250 = 233; the result isn't clamped and can drop below
                // zero.
                foreach (GridViewColumn col in columns)
                {
                    if (col != column)
                    {
                        actualWidth -= col.ActualWidth;
                    }
                }
                return actualWidth;
            }
            return double.NaN;

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    public static class ListViewExtensions
    {
        /// <summary>
        /// Gives null for a null ListView or when no ScrollViewer is returned; null never equals
        /// Visible in the converter, so no bar width is taken off.
        /// </summary>
        public static Visibility? GetComputedVerticalScrollBarVisibility(this ListView listView)
        {
            if (listView == null)
                return null;

            ScrollViewer scrollViewer = Autodesk.UI.Windows.WindowsUtils.FindVisualChild<ScrollViewer>(listView);

            return scrollViewer?.ComputedVerticalScrollBarVisibility;
        }
        public static Visibility? GetComputedHorizontalScrollBarVisibility(this ListView listView)
        {
            if (listView == null)
                return null;

            ScrollViewer scrollViewer = Autodesk.UI.Windows.WindowsUtils.FindVisualChild<ScrollViewer>(listView);

            return scrollViewer?.ComputedHorizontalScrollBarVisibility;
        }
    }
}
