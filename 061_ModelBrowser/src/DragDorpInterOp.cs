/*
 * Declares native entry points from ole32 and user32 and a COM interface for OLE drag and drop.
 * The interop covers registering and revoking a window as a drop target, walking a window's child
 * windows, and reading a window's class name. A managed object implementing IOleDropTarget is
 * handed to RegisterDragDrop, and the system then calls its four methods during a drag.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace ModelBrowser
{
    /// <summary>
    /// DragDorpInterOp.
    /// </summary>
    public static class DragDorpInterOp
    {
        /// <summary>
        /// Returns an HRESULT as an int, so a caller must check it rather than expect an exception.
        /// </summary>
        [DllImport("ole32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern int RegisterDragDrop(IntPtr hwnd, IOleDropTarget target);

        [DllImport("ole32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr RevokeDragDrop(IntPtr hwnd);

        /// <summary>
        /// Under the Win32 enumeration contract, the callback returns true to keep enumerating and
        /// false to stop.
        /// </summary>
        public delegate bool EnumWindowsCallback(int hwnd, ref int lParam);

        [DllImport("user32.dll")]
        public static extern int EnumChildWindows(IntPtr hWndParent, EnumWindowsCallback lpfn, ref IntPtr lParam);

        /// <summary>
        /// Writes at most nMaxCount characters into the caller's StringBuilder, so its capacity
        /// should be at least nMaxCount.
        /// </summary>
        [DllImport("user32")]
        public static extern int GetClassName(IntPtr hWnd, StringBuilder lpString, int nMaxCount);
        /// <summary>
        /// COM binds these methods by slot, so their declaration order must stay as it is.
        /// </summary>
        [ComImport]
        [Guid("00000122-0000-0000-C000-000000000046")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IOleDropTarget
        {
            /// <summary>
            /// PreserveSig makes each method return its HRESULT as an int instead of turning
            /// failures into exceptions; pt carries the point's two 32-bit coordinates packed into
            /// one 64-bit value.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            int OleDragEnter([In, MarshalAs(UnmanagedType.Interface)] object data, [In, MarshalAs(UnmanagedType.U4)] int grfKeyState, [In, MarshalAs(UnmanagedType.U8)] long pt, [In, Out] ref int pdwEffect);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int OleDragOver([In, MarshalAs(UnmanagedType.U4)] int grfKeyState, [In, MarshalAs(UnmanagedType.U8)] long pt, [In, Out] ref int pdwEffect);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int OleDragLeave();

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int OleDrop([In, MarshalAs(UnmanagedType.Interface)] object data, [In, MarshalAs(UnmanagedType.U4)] int grfKeyState, [In, MarshalAs(UnmanagedType.U8)] long pt, [In, Out] ref int pdwEffect);
        }
    }
}
