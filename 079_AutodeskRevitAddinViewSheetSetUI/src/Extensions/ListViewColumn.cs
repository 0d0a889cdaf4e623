/*
 * Stores a sort key string and a sort direction on WPF GridViewColumn objects as attached
 * dependency properties, read and written through static Get/Set pairs. The getters and setters
 * accept a null column: setters then do nothing, GetSortBy returns null and GetSortByOrder returns
 * Ascending.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Revit.Addin.ViewSheetSetUI.Extensions
{
    public class ListViewColumn : DependencyObject
    {
        // using a DependencyProperty as the backing store for SortBy.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SortByProperty =
            DependencyProperty.RegisterAttached(SortByPropertyName, typeof(string), typeof(ListViewColumn));
            
        // sorting order
        public static readonly DependencyProperty SortByOrderProperty =
            DependencyProperty.RegisterAttached(SortByOrderPropertyName, typeof(ListSortDirection), typeof(ListViewColumn));

        /// <summary>
        /// These are compile-time constants, so the static property registrations above can use
        /// them even though they are declared later.
        /// </summary>
        public const string SortByPropertyName = "SortBy";  // define the new dependency properties
        public const string SortByOrderPropertyName = "SortByOrder";  // define the new dependency properties

        // Get/set the SortByProperty
        public static string GetSortBy(GridViewColumn column)
        {
            if (column == null)
            {
                return null;
            }

            // GetValue returns object, so a stored value is turned back into a string with
            // ToString; an unset value yields null.
            var value = column.GetValue(SortByProperty);
            if (value == null)
            {
                return null;
            }
            return value.ToString();
        }

        public static void SetSortBy(GridViewColumn column, string value)
        {
            // A null column is silently ignored.
            column?.SetValue(SortByProperty, value);
        }

        // Get/set the SortByOrderProperty
        public static ListSortDirection GetSortByOrder(GridViewColumn column)
        {
            var value = column?.GetValue(SortByOrderProperty);
            if (value != null && value is ListSortDirection)
            {
                return (ListSortDirection)value;
            }
            // Reached when the column is null or the stored value is not a ListSortDirection.
            return ListSortDirection.Ascending;
        }

        public static void SetSortByOrder(GridViewColumn column, ListSortDirection order)
        {
            column?.SetValue(SortByOrderProperty, order);
        }

    } // class ListViewColumn
}
