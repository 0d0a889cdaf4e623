using System.Windows;
using System.Windows.Media;

namespace MemberForcesUI
{
    public partial class MemberForcesDialog
    {
        /// <summary>The first element of type T below the given one in the visual tree, depth first; null when there is none.</summary>
        private static T GetVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? GetVisualChild<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
