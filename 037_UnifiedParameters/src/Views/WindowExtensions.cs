/*
 * Removes the minimize and maximize buttons from a WPF window by clearing their two bits in its
 * Win32 window style through user32.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace UnifiedParameters.Views
{
    internal static class WindowExtensions
    {
        internal static void HideMinimizeAndMaximizeButtons(this Window window)
        {
            const int GWL_STYLE = -16;
            const int WS_MINIMIZEBOX = 0x00020000; // Minimize button
            const int WS_MAXIMIZEBOX = 0x00010000; // Maximize button

            // The handle is zero until the window's source exists, so the caller runs this from
            // SourceInitialized.
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(window).Handle;
            int currentStyle = GetWindowLong(hwnd, GWL_STYLE);
            // Only these two bits are cleared; every other style bit is written back unchanged.
            SetWindowLong(hwnd, GWL_STYLE, currentStyle & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);
        }

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int value);
    }
}
