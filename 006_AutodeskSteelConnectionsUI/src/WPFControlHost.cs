using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Autodesk.SteelConnectionsUI
{
    /// <summary>
    ///     Provide the underlining window control that can host the WPF Control.
    /// </summary>
    public class WPFControlHost : HwndHost, IControlHost, IDisposable
    {
        #region IControlHost Members 

        /// <summary>
        /// The hosted window; zero means none, and Dispose sets it to zero after destroying it.
        /// </summary>
        public IntPtr ChildHwnd { get; set; }

        public IntPtr ParentHwnd { get; set; }

        public event HwndSourceHook? HookMessages;

        public System.Windows.UIElement UIElement => this;
        #endregion

        #region Public Method
        /// <summary>
        ///     The Constructor accepts the handle of the window to host.
        /// </summary>
        /// <param name="jointPage">Joint page</param>
        public WPFControlHost(IntPtr jointPage)
        {
            ChildHwnd = jointPage;
        }
        #endregion

        #region Override Method
        /// <summary>
        ///     Create the new parent window for hosting the underneath window.
        /// </summary>
        /// <param name="hwndParent">Parent Window</param>
        /// <returns></returns>
        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            // Without both handles an empty HandleRef is returned and nothing is reparented.
            if (ChildHwnd != IntPtr.Zero && hwndParent.Handle != IntPtr.Zero)
            {
                this.ParentHwnd = hwndParent.Handle;
                //Set the style to the WS_Child
                NativeMethods.SetWindowLong(this.ChildHwnd, NativeMethods.GWL_STYLE,
                    NativeMethods.WS_OVERLAPPED | NativeMethods.WS_CHILD | NativeMethods.WS_VISIBLE);

                //Set the parent window
                NativeMethods.SetParent(this.ChildHwnd, hwndParent.Handle);

                // Hooks are attached only if subscribers exist now; subscribers added after the
                // window is built are not hooked.
                if (HookMessages != null)
                {
                    HwndSource? source = HwndSource.FromHwnd(hwndParent.Handle);
                    if (source != null)
                    {
                        source.AddHook(HookMessages);
                    }
                    source = HwndSource.FromHwnd(this.ChildHwnd);
                    if (source != null)
                    {
                        source.AddHook(HookMessages);
                    }
                }

                //Return the pointer.
                return new HandleRef(this, this.ChildHwnd);
            }
            return new HandleRef();
        }

        /// <summary>
        ///     Process the window message.
        /// </summary>
        /// <param name="hwnd">MSG handle</param>
        /// <param name="msg">MSG ry</param>
        /// <param name="wParam">wParam</param>
        /// <param name="lParam">lParam</param>
        /// <param name="bHandled">flag to notify the message has been handled</param>
        /// <returns></returns>
        protected override IntPtr WndProc(IntPtr hwnd, int msg,
          IntPtr wParam, IntPtr lParam, ref bool bHandled)
        {
            const int WM_COMMAND = 0x111;
            if (msg == WM_COMMAND)
            {
                int wParamVal = wParam.ToInt32();
                // We need to ignore WM_COMMAND kill focus for the edit box
                // so that the focus will not return to the main frame.
                const int WM_KILLFOCUS = 2;
                // Notification codes 1 and 2 are consumed and never reach the base procedure.
                if (wParamVal == 1)
                {
                    bHandled = true;
                }
                else if (wParamVal == WM_KILLFOCUS)
                {
                    bHandled = true;
                    // We need to call SendMessage WM_CLOSE to WM_COMMAND kill focus for the list box
                    // to make it lose its focus for the first time click.
                    NativeMethods.SendMessage(this.ParentHwnd, NativeMethods.WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                }
            }

            if (bHandled)
                return IntPtr.Zero;

            return base.WndProc(hwnd, msg, wParam, lParam, ref bHandled);
        }

        /// <summary>
        ///     Remvoe the window from the Container.
        /// </summary>
        /// <param name="hwnd">HWND</param>
        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            NativeMethods.DestroyWindow(hwnd.Handle);
        }

        /// <summary>
        ///    Dispose the object.   
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The handle is reset to zero, so a second Dispose does not destroy the window again.
            if (IntPtr.Zero != ChildHwnd)
            {
                NativeMethods.DestroyWindow(ChildHwnd);
                ChildHwnd = IntPtr.Zero;
            }
            base.Dispose(disposing);
        }
        #endregion
    }

}
