using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Autodesk.SteelConnectionsUI
{
    /// <summary>
    /// Internal class for NativeMethods by P-invoking to user32.dll.
    /// </summary>
    /// 
    internal static class NativeMethods
    {
        #region Class members
        #region Constants

        /// <summary>
        /// Negative indexes select the style, extended-style and window-procedure slots for
        /// GetWindowLong and SetWindowLong.
        /// </summary>
        public const int GWL_STYLE = -16;
        public const int GWL_EXSTYLE = -20;
        public const int GWL_WNDPROC = -4;
        public const uint WS_OVERLAPPED = 0x00000000;
        public const uint WS_EX_TRANSPARENT = 0x00000020;
        public const uint WS_EX_CONTROLPARENT = 0x00010000;
        public const uint WS_CHILD = 0x40000000;
        public const uint WS_VISIBLE = 0x10000000;
        /// <summary>
        /// WS_TABSTOP shares its value with WS_EX_CONTROLPARENT; which one is meant depends on
        /// whether it is tested against GWL_STYLE or GWL_EXSTYLE.
        /// </summary>
        public const uint WS_TABSTOP = 0x00010000;
        public const uint WS_POPUP = 0x80000000;
        public const uint WM_CHAR = 0x0102;
        public const uint WM_KEYDOWN = 0x0100;
        public const uint WM_SYSKEYDOWN = 0x0104;
        public const uint WM_GETDLGCODE = 0x0087;
        public const uint WM_COMMAND = 0x0111;
        public const uint WM_NCACTIVATE = 0x0086;
        public const uint WM_ACTIVATE = 0x0006;
        public const uint WM_CLOSE = 0x0010;
        public const uint WM_WINDOWPOSCHANGING = 0x0046;
        public const uint WM_WINDOWPOSCHANGED = 0x0047;
        public const uint WM_SIZE = 0x0005;
        public const uint WM_SIZING = 0x0214;
        /// <summary>
        /// Message numbers from WM_USER upward are free for private use; the three below are
        /// private to this plugin.
        /// </summary>
        public const uint WM_USER = 0x0400;
        public const uint WM_SAVE_CHANGES = WM_USER + 0x1;
        public const uint WM_HIGHLIGHT_ELEMENT = WM_USER + 0x2;
        public const uint WM_UPDATE_WPF_SIZE = WM_USER + 0x3;
        public const uint WM_SYSCOMMAND = 0x0112;
        public const uint SC_KEYCOMMAND = 0xF100;
        public const uint WM_SETFOCUS = 0x0007;
        public const uint WM_KILLFOCUS = 0x0008;
        public const uint DLGC_WANTARROWS = 0x0001;      /* Control wants arrow keys         */
        public const uint DLGC_WANTTAB = 0x0002;         /* Control wants tab keys           */
        public const uint DLGC_WANTALLKEYS = 0x0004;
        public const uint DLGC_HASSETSEL = 0x0008;
        public const uint DLGC_WANTCHARS = 0x0080;       /* Want WM_CHAR messages            */
        /// <summary>
        /// DLGC_WANTMESSAGE has the same value as DLGC_WANTALLKEYS.
        /// </summary>
        public const uint DLGC_WANTMESSAGE = 0x0004;     /* Pass message to control          */
        public const uint SWP_NOMOVE = 0x0002;
        public const uint SWP_NOACTIVATE = 0x0010;
        public const uint SWP_NOZORDER = 0x0004;
        public const uint VK_ESCAPE = 0x1B;
        public const uint VK_RETURN = 0x0D;
        public const uint VK_TAB = 0x09;
        public const uint VK_SHIFT = 0x10;
        public const uint VK_SPACE = 0x20;
        public const int IDOK = 1;
        public const int IDCANCEL = 2;
        public const uint GW_HWNDFIRST = 0;
        public const uint GW_HWNDLAST = 1;
        public const uint GW_HWNDNEXT = 2;
        public const uint GW_HWNDPREV = 3;

        #endregion

        /// <summary>
        /// Sequential layout matches the native WINDOWPOS, so the struct can be read from a message
        /// lParam pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct WINDOWPOS
        {
            public IntPtr hwnd;
            public IntPtr hwndInsertAfter;
            public int x;
            public int y;
            public int cx;
            public int cy;
            public int flags;
        }

        /// <summary>
        /// Field order must stay Left, Top, Right, Bottom to match the native RECT filled by
        /// GetWindowRect.
        /// </summary>
        public struct RECT
        {
            public int Left;         // x position of upper-left corner
            public int Top;          // y position of upper-left corner
            public int Right;        // x position of lower-right corner
            public int Bottom;         // y position of lower-right corner
            public int Width { get { return Right - Left; } }
            public int Height { get { return Bottom - Top; } }
        } // RECT;
        

        /// <summary>
        /// Sets a new window attribute.
        /// </summary>
        /// <param name="hWnd">Window handle.</param>
        /// <param name="nIndex">Index of the value to set.</param>
        /// <param name="dwNewLong">The value to set.</param>
        /// <returns>The previous value.</returns>
        [DllImport("user32.dll")]
        internal static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>The same, for a style given as unsigned flags.</summary>
        [DllImport("user32.dll")]
        internal static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

        /// <summary>
        /// Returns the style bits as unsigned so they can be masked against the uint flag
        /// constants.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern uint GetWindowLong(IntPtr hWnd, int nIndex);

        /// <summary>
        /// Takes a pointer-sized value, so it can hold a window procedure or other pointer on
        /// 64-bit processes.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern IntPtr SetWindowLongPtr(IntPtr hwnd, int nIndex, IntPtr dwNewLong);

        /// <summary>
        /// Destroys a window.
        /// </summary>
        /// <param name="hwnd">Window handle.</param>
        /// <returns>True if the window was destroyed or false otherwise.</returns>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern bool DestroyWindow(IntPtr hwnd);
        
        /// <summary>
        /// Sets the parent window.
        /// </summary>
        /// <param name="HWNDChild">The handle of the child window.</param>
        /// <param name="HWNDNewParent">The handle of new parent window..</param>
        /// <returns>Previous parent window handle.</returns>
        [DllImport(@"user32", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr SetParent(IntPtr HWNDChild, IntPtr HWNDNewParent);
       
        /// <summary>
        /// Sends the message to a window.
        /// </summary>
        /// <param name="hwnd">Window handle.</param>
        /// <param name="msg">Message to send.</param>
        /// <param name="wParam">Additional message-specific information.</param>
        /// <param name="lParam">Additional message-specific information.</param>
        /// <returns>The result of the message processing.</returns>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr SendMessage(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam);

        /// <summary>The same, for a message given as an unsigned constant.</summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr SendMessage(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);
               
        /// <summary>
        /// Sets the window on the foreground.
        /// </summary>
        /// <param name="hWnd">Window handle.</param>
        [DllImport("user32.dll")]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Returns the window that had focus before the call.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern IntPtr SetFocus(IntPtr hWnd);

        /// <summary>
        /// Sets the specified window's size, position and Z order.
        /// </summary>
        /// <param name="hwnd">Window handle.</param>
        /// <param name="hwndInsertAfter">Window handle to insert after.</param>
        /// <param name="x">A new position of the left side of the window, in client coordinates.</param>
        /// <param name="y">A new position of the top of the window, in client coordinates.</param>
        /// <param name="width">A new width of the window, in pixels.</param>
        /// <param name="height">A new height of the window, in pixels.</param>
        /// <param name="flags">The window sizing and positioning flags.</param>
        /// <returns>True if successful or false otherwise.</returns>       
        [DllImport("user32.dll")]
        internal static extern bool SetWindowPos(
          IntPtr hwnd,
          IntPtr hwndInsertAfter,
          int x,
          int y,
          int width,
          int height,
          uint flags);

        /// <summary>
        /// Gives screen coordinates of the whole window, including the non-client frame.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern bool GetWindowRect(IntPtr hwnd, out RECT lpRect);

        [Flags]
        public enum RedrawWindowOptions
        {
            RDW_INVALIDATE = 1,   //Invalidates the region identified by the lprcUpdate or hrgnUpdate parameter, if either is non - NULL. If both are NULL, the entire window is invalidated.
            RDW_INTERNALPAINT = 2,   //Causes a WM_PAINT message to be posted to the affected window regardless of whether any portion of the window is invalid.
            RDW_ERASE = 4,   //Causes the affected window to receive a WM_ERASEBKGND message when the window is repainted., The RDW_INVALIDATE flag must also be specified; otherwise, RDW_ERASE has no effect.
            RDW_VALIDATE = 8,   //Validates the affected region. No WM_PAINT message is generated.
            RDW_NOINTERNALPAINT = 16,   //Suppresses any pending internal WM_PAINT message. This flag does not affect WM_PAINT messages resulting from invalid regions.
            RDW_NOERASE = 32,   //Suppresses any pending WM_ERASEBKGND messages.
            RDW_NOCHILDREN = 64,   //Excludes the children of the affected window from the repainting operation.
            RDW_ALLCHILDREN = 128,   //Includes the children of the affected window in the repainting operation.
            RDW_UPDATENOW = 256,   //Causes the affected window, and the children of the affected window if the RDW_ALLCHILDREN flag is specified, to receive WM_NCPAINT, WM_ERASEBKGND (if appropriate), and WM_PAINT (if appropriate) messages before the RedrawWindow function returns
            RDW_ERASENOW = 512,   //Causes the affected window, and the children of the affected window if the RDW_ALLCHILDREN flag is specified, to receive WM_NCPAINT and WM_ERASEBKGND messages (if appropriate) before the RedrawWindow function returns. WM_PAINT messages are deferred.
            RDW_FRAME = 1024,   //Causes any part of the nonclient area of the affected window that intersects the update region to receive a WM_NCPAINT message. The RDW_INVALIDATE flag must also be specified; otherwise, RDW_FRAME has no effect.
            RDW_NOFRAME = 2048   //Suppresses any pending nonclient WM_NCPAINT messages
        }


        /// <summary>
        /// Gets the window that has the keyboard focus.
        /// </summary>
        /// <returns>Handle of the focused window.</returns>
        [DllImport("user32.dll")]
        internal static extern IntPtr GetFocus();

        /// <summary>
        /// Gets the next dialog tab used.
        /// </summary>
        /// <param name="hDlg">Handle to the dialog box.</param>
        /// <param name="hCtl">Handle to the control in the dialog box.</param>
        /// <param name="bPrevious">Direction to search</param>
        /// <returns>Handle of the next tab window.</returns>
        [DllImport("user32.dll")]
        internal static extern IntPtr GetNextDlgTabItem(
          IntPtr hDlg, // handle of dialog box 
          IntPtr hCtl, // handle of control  
          bool bPrevious // search direction   
          );

        /// <summary>
        /// Gets the parent of the specified window.
        /// </summary>
        /// <param name="hWnd">Window handle.</param>
        /// <returns>Handle to parent window.</returns>
        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        internal static extern IntPtr GetParent(IntPtr hWnd);
        
        /// <summary>
        /// Gets the relative window.
        /// </summary>
        /// <param name="hWnd">Window handle.</param>
        /// <param name="uCmd">The relationship between the specified window and the window whose handle is to be retrieved.</param>
        /// <returns>Window handle.</returns>
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern IntPtr GetWindow(IntPtr hWnd, uint uCmd);

        /// <summary>
        /// Gets the key state.
        /// </summary>
        /// <param name="nVirtKey">Virtual-key code.</param>
        /// <returns>The State of key</returns>
        [DllImport("user32.dll")]
        internal static extern uint GetKeyState(uint nVirtKey);

        /// <summary>
        /// True also for deeper descendants, not just direct children.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern bool IsChild(IntPtr hWndParent, IntPtr hWnd);

        /// <summary>
        /// Walks the siblings of wnd in the given direction, wrapping at the end of the sibling
        /// list, and returns the first one with WS_TABSTOP. Returns zero when it comes back to wnd
        /// without finding one.
        /// </summary>
        internal static IntPtr FindNextTabStop(IntPtr wnd, bool forward)
        {
            IntPtr ret = IntPtr.Zero;
            IntPtr tempWnd = wnd;

            do
            {
                tempWnd = GetWindow(tempWnd, forward ? NativeMethods.GW_HWNDNEXT : NativeMethods.GW_HWNDPREV);
                if (tempWnd == IntPtr.Zero)
                {
                    // On reaching the end of the list, wraps to the first sibling going forward or
                    // to the last going backward.
                    tempWnd = GetWindow(wnd, !forward ? NativeMethods.GW_HWNDLAST : NativeMethods.GW_HWNDFIRST);

                }
                // Arriving back at the start means one full cycle found no tab stop, so the loop
                // stops instead of spinning forever.
                if (tempWnd == wnd)
                {
                    break;
                }
                uint style = NativeMethods.GetWindowLong(tempWnd, NativeMethods.GWL_STYLE);
                if ((style & NativeMethods.WS_TABSTOP) == NativeMethods.WS_TABSTOP)
                {
                    ret = tempWnd;
                }

            } while (ret == IntPtr.Zero);

            return ret;

        }
        #endregion
    }
}
