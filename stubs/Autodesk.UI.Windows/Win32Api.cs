// Stand-in for the maker's WPF windows library: its Win32 calls. This machine has no Windows message loop: a message posted to a
// window is queued for it, in order, where the window's owner reads it.
using System;
using System.Collections.Generic;

namespace Autodesk.UI.Windows
{
    public static class Win32Api
    {
        public const int WM_COMMAND = 0x0111;

        /// <summary>Stand-in plumbing: the messages posted, oldest first.</summary>
        public static IList<(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)> PostedMessages { get; } = new List<(IntPtr, int, IntPtr, IntPtr)>();

        /// <summary>Queues a message for the window and returns at once.</summary>
        public static bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            lock (PostedMessages)
            {
                PostedMessages.Add((hWnd, msg, wParam, lParam));
            }
            return true;
        }

        /// <summary>The window's parent: this machine has no windows, so none (zero).</summary>
        public static IntPtr GetParent(IntPtr hWnd) => IntPtr.Zero;

        /// <summary>Sends a message and waits for its answer: queued as a posted one, answered with zero.</summary>
        public static IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            PostMessage(hWnd, (int)msg, wParam, lParam);
            return IntPtr.Zero;
        }
    }
}
