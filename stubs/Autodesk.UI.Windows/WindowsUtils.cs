// Stand-in for the maker's WPF windows library: helpers over the WPF visual tree.
using System.Windows;
using System.Windows.Media;

namespace Autodesk.UI.Windows
{
    public static class WindowsUtils
    {
        /// <summary>A native window's rectangle in WPF's logical units: this machine has no native windows, so an empty one.</summary>
        public static Rect GetWindowRectAsLogicalUnits(System.IntPtr hWnd) => Rect.Empty;

        /// <summary>The first descendant of the given type in the visual tree, depth first, or null.</summary>
        public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? FindVisualChild<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
