/*
 * Removes the minimize and maximize buttons from a WPF window by clearing their bits in the native
 * window style through user32.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Autodesk.Revit.Addin.MacroManagerUI.Utilities;

internal static class WindowExtensions
{
    // from winuser.h
    private const int GWL_STYLE = -16;
    private const int WS_MAXIMIZEBOX = 0x10000;
    private const int WS_MINIMIZEBOX = 0x20000;

    [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
    private static extern int GetWindowLong(nint hwnd, int index);

    [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
    private static extern int SetWindowLong(nint hwnd, int index, int value);

    /// <summary>
    /// Needs a created window handle, because WindowInteropHelper reports zero before the window's
    /// source exists. The mask keeps every other style bit unchanged.
    /// </summary>
    internal static void HideMinimizeAndMaximizeButtons(this Window window)
    {
        var hwnd = new WindowInteropHelper(window).Handle;
        var value = GetWindowLong(hwnd, GWL_STYLE);
        _ = SetWindowLong(hwnd, GWL_STYLE, (value & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX));
    }
}
