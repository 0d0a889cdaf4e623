using Autodesk.Revit.DB.Structure;
using Autodesk.SteelConnectionsDB;
using Autodesk.SteelConnectionsDB.Utils;
using Autodesk.Windows;
using System;
using System.Windows.Interop;
using WF = System.Windows.Forms;

namespace Autodesk.SteelConnectionsUI
{
    /// <summary>
    /// Shows connection pages inside a host-supplied parent window and frees them when the hosting
    /// source is disposed.
    /// </summary>
    public class SteelConnectionPagesHandlerModal : SteelConnectionHandler
    {
        private PropertySheet? _propertySheet;
        private IntPtr _parentWindowHandle;
        public SteelConnectionPagesHandlerModal(Autodesk.Revit.DB.Document document, Guid guid, StructuralConnectionHandler connection, IntPtr parentWindowHandle)
          : base(document, guid, connection)
        {
            _parentWindowHandle = parentWindowHandle;
            _propertySheet = null;
        }

        protected override bool ShowConnectionPages()
        {
            bool bRetVal = false;
            _propertySheet = new PropertySheet(this, _doc);
            if (_propertySheet.IsValid)
            {
                bRetVal = true;

                // Turns the parent into a visible, tab-stoppable child window, so the property
                // sheet is embedded rather than floating.
                NativeMethods.SetWindowLong(_parentWindowHandle, (int)WinProcUtils.GWL.GWL_STYLE, (int)(WinProcUtils.WS.WS_CHILD | WinProcUtils.WS.WS_VISIBLE | WinProcUtils.WS.WS_TABSTOP));
                NativeMethods.SetWindowLong(_parentWindowHandle, (int)WinProcUtils.GWL.GWL_EXSTYLE, (int)WinProcUtils.WS_EX.WS_EX_CONTROLPARENT);

                //create  hWnd source

                NativeMethods.RECT mainWindow = new NativeMethods.RECT();
                NativeMethods.GetWindowRect(_parentWindowHandle, out mainWindow);
                int iWidth = (int)_propertySheet.Width;
                int iHeight = (int)_propertySheet.Height;

                int left = iWidth;
                // The height is the larger of the current window height and the sheet height, so
                // the sheet is never clipped. For example, 400 and 520 give 520.
                int top = Math.Max(mainWindow.Height, iHeight);  // initial position set to height of PS instead of 0

                // SWP_NOMOVE makes the window ignore the 0,0 position and change only its size.
                NativeMethods.SetWindowPos(_parentWindowHandle, IntPtr.Zero, 0, 0, left, top,
                  (int)WinProcUtils.SWP.SWP_NOZORDER | (int)WinProcUtils.SWP.SWP_NOACTIVATE | (int)WinProcUtils.SWP.SWP_NOMOVE);

                HwndSourceParameters hwndSourceParams = new HwndSourceParameters();
                hwndSourceParams.ParentWindow = _parentWindowHandle;
                hwndSourceParams.SetPosition(0, 0);
                hwndSourceParams.SetSize(iWidth, iHeight);
                hwndSourceParams.WindowStyle = (int)(WinProcUtils.WS.WS_CHILD | WinProcUtils.WS.WS_VISIBLE | WinProcUtils.WS.WS_TABSTOP);
                hwndSourceParams.ExtendedWindowStyle = (int)WinProcUtils.WS_EX.WS_EX_CONTROLPARENT;
                // RestoreFocusMode.None stops the source from restoring keyboard focus, which
                // would otherwise let Enter close the add-in.
                hwndSourceParams.RestoreFocusMode = System.Windows.Input.RestoreFocusMode.None; // Add In app closes when Enter is pressed

                //create HwndSource
                HwndSource source = new HwndSource(hwndSourceParams);

                // Let the source size itself to the sheet, so the width and height set above are
                // only a starting size.
                source.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
                source.RootVisual = _propertySheet;
                source.AddHook(HwndSourceHook);
                // The pages and resources are released when the source is disposed, not when this
                // method returns.
                source.Disposed += HwndSourceDisposed;
            }

            return bRetVal;
        }
        /// <summary>
        /// This method is called to cleanup the created PropertySheet and all
        /// the handlers inside the JoinArray.
        /// </summary>
        /// <param name="sender">Sender of this event.</param>
        /// <param name="e">EventArguments of this event.</param>
        private void HwndSourceDisposed(object? sender, EventArgs e)
        {
            // The pages are cleared before FreeResources releases the handler state.
            _propertySheet?.ClearPages(false);
            FreeResources();
        }

        /// <summary>
        /// Windows Procedure to handle window messages
        /// </summary>
        /// <param name="hwnd">Source HWND</param>
        /// <param name="msg">MSG</param>
        /// <param name="wParam">WPARAM</param>
        /// <param name="lParam">LPARAM</param>
        /// <param name="handled">Handled</param>
        /// <returns></returns>
        private IntPtr HwndSourceHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const int WM_GETDLGCODE = 0x0087;
            const int WM_CHAR = 0x0102;
            const int VK_SPACE = 0x20;
            const int DLGC_WANTARROWS = 0x0001;
            const int DLGC_WANTALLKEYS = 0x0004;
            const int DLGC_HASSETSEL = 0x0008;
            const int DLGC_WANTCHARS = 0x0080;

            IntPtr retVal = IntPtr.Zero;
            switch (msg)
            {
                // The window asks for arrows, all keys and characters, so the dialog manager sends
                // keystrokes to the sheet instead of using them for navigation.
                case WM_GETDLGCODE:
                    handled = true;
                    retVal = new IntPtr(DLGC_WANTARROWS | DLGC_WANTALLKEYS | DLGC_HASSETSEL | DLGC_WANTCHARS);
                    break;
                case WM_CHAR:
                    // A space character is marked handled, so it is not processed further.
                    if (wParam.ToInt32() == VK_SPACE)
                    {
                        handled = true;
                    }
                    break;
            }
            return retVal;
        }

        /// <summary>
        ///     This method handles the requests from the modeless dialog
        ///     to the context (the application thread).
        /// </summary>
        /// <remarks>
        ///     This method must be thread safe!
        /// </remarks>
        internal override void MakeRequest(RequestId reqType, ChangeInfo_BasicChange changeInfo)
        {
            // Any exception from updating parameters or showing the warning is reported to the user.
            try
            {
                // Requests that arrive when no sheet exists, or after it is cleared, are dropped.
                if (_propertySheet != null)
                {
                    switch (reqType)
                    {
                        case RequestId.Deleted:
                        case RequestId.BottomPlateChanged:
                            {
                                // if user made some modifications in PropertySheet, 
                                // they need to be stored in Revit element (when hiding the dialog)
                                UpdateParameters(_doc, changeInfo);
                            }
                            break;
                        case RequestId.RotationAngle:
                            {
                                WF.MessageBox.Show(HelperMethods.ReadUPS_PRP(120630), HelperMethods.ReadUPS_PRP(21075), WF.MessageBoxButtons.OK, WF.MessageBoxIcon.Warning);
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                WF.MessageBox.Show(ex.Message);
            }
        }
    }
}
