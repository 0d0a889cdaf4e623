// Stand-in for the maker's shared WPF windows library: a window owned by another (native) window.
using System;
using System.Windows;
using System.Windows.Interop;

namespace Autodesk.UI.Windows
{
    public class ChildWindow : Window
    {
        /// <summary>Makes the native window of this handle the window's owner.</summary>
        public void SetParent(IntPtr parent)
        {
            new WindowInteropHelper(this).Owner = parent;
        }
    }
}
