/*
 * Wraps a raw window handle so it can be passed where Windows Forms expects an IWin32Window.
 */
using System;
using System.Windows.Forms;

namespace FMERevitExporter
{
    class RevitWindowHandle : IWin32Window
    {
        IntPtr hwnd_;
        public IntPtr Handle => hwnd_;

        public RevitWindowHandle(IntPtr hwnd)
        {
            hwnd_ = hwnd;
        }
    }
}
