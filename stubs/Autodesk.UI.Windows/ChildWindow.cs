// Stand-in for the maker's shared WPF windows library: a window owned by another (native) window, with contextual help.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace Autodesk.UI.Windows
{
    public class ChildWindow : Window
    {
        /// <summary>Whether the window's place and size are kept for its next opening: the stand-in keeps none.</summary>
        public bool SaveWindowSettings { get; set; } = true;

        /// <summary>Makes the native window of this handle the window's owner.</summary>
        public void SetParent(IntPtr parent)
        {
            new WindowInteropHelper(this).Owner = parent;
        }

        /// <summary>Places the window at the middle of the native window of this handle; with no such window, at the middle of the screen.</summary>
        public void CenterOnWindow(IntPtr parent)
        {
            WindowStartupLocation = parent == IntPtr.Zero ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner;
        }

        /// <summary>Shows the window's contextual help; true when the window has help. F1 and the dialogs' Help link call it.</summary>
        protected virtual bool OnContextHelp()
        {
            return false;
        }

        /// <summary>The handler of the Help link that the dialogs' XAML names.</summary>
        protected void OnHelpClick(object sender, RoutedEventArgs e)
        {
            OnContextHelp();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.F1 && OnContextHelp())
            {
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }
    }
}
