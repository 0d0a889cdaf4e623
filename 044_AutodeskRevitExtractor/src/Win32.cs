using System;
using System.Runtime.InteropServices;

namespace Autodesk.RevitExtractor
{
    /// <summary>
    /// The console's control events and window calls. Where the Windows console and window functions are not there
    /// (another system), Ctrl-C reaches the handler through the console's cancel event and there is no window to show.
    /// </summary>
    internal static class Win32
    {
        public const int SW_SHOWNORMAL = 1;

        public enum CtrlTypes
        {
            CTRL_C_EVENT = 0,
            CTRL_BREAK_EVENT = 1,
            CTRL_CLOSE_EVENT = 2,
            CTRL_LOGOFF_EVENT = 5,
            CTRL_SHUTDOWN_EVENT = 6
        }

        public delegate bool ConsoleCtrlDelegate(CtrlTypes ctrlType);

        private static bool IsWindows => Environment.OSVersion.Platform == PlatformID.Win32NT;

        [DllImport("kernel32.dll", EntryPoint = "SetConsoleCtrlHandler")]
        private static extern bool NativeSetConsoleCtrlHandler(ConsoleCtrlDelegate handler, bool add);

        [DllImport("user32.dll", EntryPoint = "ShowWindowAsync")]
        private static extern bool NativeShowWindowAsync(IntPtr hWnd, int nCmdShow);

        public static bool SetConsoleCtrlHandler(ConsoleCtrlDelegate handler, bool add)
        {
            if (IsWindows)
            {
                return NativeSetConsoleCtrlHandler(handler, add);
            }
            ConsoleCancelEventHandler onCancel = (sender, e) =>
                e.Cancel = handler(e.SpecialKey == ConsoleSpecialKey.ControlBreak ? CtrlTypes.CTRL_BREAK_EVENT : CtrlTypes.CTRL_C_EVENT);
            if (add)
            {
                Console.CancelKeyPress += onCancel;
            }
            return true;
        }

        public static bool ShowWindowAsync(IntPtr hWnd, int nCmdShow)
        {
            return IsWindows && hWnd != IntPtr.Zero && NativeShowWindowAsync(hWnd, nCmdShow);
        }
    }
}
