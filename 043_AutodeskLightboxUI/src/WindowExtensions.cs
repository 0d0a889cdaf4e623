/*
 * Strips the minimize and maximize buttons from a WPF window by reading its Win32 style bits
 * through user32 and writing them back with both box flags cleared.
 */
using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Windows.Interop;
using System.Windows;
using System.Runtime.InteropServices;
using UserInterfaceUtility.Framework.APIHandlers;
using Autodesk.LightboxUI.Properties;

namespace Autodesk.LightboxUI
{
    internal static class WindowExtensions
    {
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index,
                                                int value);

        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x10000; // maximize button
        private const int WS_MINIMIZEBOX = 0x20000; // minimize button

        internal static void HideMinimizeAndMaximizeButtons(this Window window)
        {
            // The handle is zero before the window's Win32 source exists, so this must run once
            // that source has been created.
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            var currentStyle = GetWindowLong(hwnd, GWL_STYLE);

            // All other style bits are kept; only the two box flags are cleared.
            SetWindowLong(hwnd, GWL_STYLE, (currentStyle & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX));
        }
    }
}
