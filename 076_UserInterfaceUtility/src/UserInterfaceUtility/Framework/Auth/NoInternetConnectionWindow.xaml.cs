/*
 * Message window owned by a native parent handle; the title is set after InitializeComponent so
 * the passed title replaces any one from XAML.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;

namespace UserInterfaceUtility.Framework.Auth
{
    public partial class NoInternetConnectionWindow : System.Windows.Window
    {
        public NoInternetConnectionWindow(IntPtr parentHandler, string title)
        {
            Name = "NoInternetConnectionWindow";
            WindowInteropHelper helper = new WindowInteropHelper(this)
            {
                Owner = parentHandler
            };

            InitializeComponent();
            Title = title;
        }
    }
}
