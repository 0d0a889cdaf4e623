/*
 * Static helpers that walk the WPF visual tree for the list-box drag-and-drop code. One climbs
 * parents to the nearest element of a type, one searches descendants depth-first for the first
 * element of a type, and one checks the path from a node up to a stop node for a subclass of a
 * type.
 */
using System.Windows;
using System.Windows.Media;
using System;

namespace Autodesk.Revit.Addin.ViewSheetSetUI
{
    public static class DragDropUtilities
    {
        /// <summary>
        /// The search starts at current itself, so an element already of type T is returned. It
        /// returns null when current is null or when the root is passed with no match.
        /// </summary>
        public static T FindAncestor<T>(DependencyObject current)
        where T : DependencyObject
        {
            try
            {
                while (current != null)
                {
                    if (current is T)
                    {
                        return (T)current;
                    }
                    current = VisualTreeHelper.GetParent(current);
                }
            }
            catch (InvalidOperationException)
            {
                throw;
            }
            return null;
        }

        /// <summary>
        /// The search is depth-first and pre-order: each child is tested before its own descendants
        /// and before its later siblings.
        /// </summary>
        public static T FindFirstVisualChild<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T) { return (T)child; }
                    T childOfChild = FindFirstVisualChild<T>(child);
                    if (childOfChild != null) { return childOfChild; }
                }
            }
            return null;
        }

        /// <summary>
        /// endPoint itself is never tested, and IsSubclassOf is false for the type itself, so an
        /// element of exactly that type does not count. If endPoint is not an ancestor of obj, the
        /// walk runs up to the root.
        /// </summary>
        public static bool IsObjectSubClassOfTypeInPartOfVisualTree(DependencyObject obj, DependencyObject endPoint, Type type)
        {
            if (obj != null && endPoint != null)
            {
                DependencyObject current = obj;
                while (current != null && current != endPoint)
                {
                    if (current.GetType().IsSubclassOf(type)) { return true; }
                    current = VisualTreeHelper.GetParent(current);
                }
            }
            return false;
        }
    }
}
