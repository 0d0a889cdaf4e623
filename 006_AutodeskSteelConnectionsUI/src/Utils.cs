using System.Windows;
using System.Windows.Media;

namespace Autodesk.SteelConnectionsUI
{
    public static partial class Utils
    {
        /// <summary>
        /// The nearest element of type T above the given one in the visual tree (the logical tree
        /// where it has no visual parent); null when there is none.
        /// </summary>
        public static T GetParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject current = child;
            while (current != null)
            {
                DependencyObject parent = current is Visual ? VisualTreeHelper.GetParent(current) : null;
                current = parent ?? LogicalTreeHelper.GetParent(current);
                if (current is T found)
                    return found;
            }
            return null;
        }
    }
}
