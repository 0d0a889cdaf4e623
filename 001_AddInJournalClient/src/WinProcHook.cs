using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace AddInJournalClient
{
    // add the below line to create a WinProc message monitor
    // WinProcHook wph = new WinProcHook(); wph.Attach(controlHwnd);
    // public wph.WinProcEvent(OnWinProc);
    class WinProcHook
    {
        private IntPtr m_oldWndProc = IntPtr.Zero;
        private IntPtr m_hwnd = IntPtr.Zero;

        // hWnd  - hurm.  "Window" handle.  
        //         you normally dont have to 
        //         worry about children etc since windows
        //         does some magic to route child window messages
        //         directly to their parent.
        // Msg   - windows message
        // wParam, lParam - 32 bit fields that do different things   
        //                  depending on the message
        private delegate IntPtr WndProc(IntPtr hWnd, uint Msg,
                                          IntPtr wParam, IntPtr lParam);

        private Delegate m_newWndProc;
        private System.Runtime.InteropServices.GCHandle m_gcHandle;      

        [DllImport("User32", EntryPoint = "SetWindowLong")]
        private static extern IntPtr SetWindowLong(
            IntPtr hWnd,        // window handle
            int nIndex,         // offset of value to set
            IntPtr newProc);    // value to set

        [DllImport("User32", EntryPoint = "SetWindowLongPtr")]
        private static extern IntPtr SetWindowLongPtr64(
            IntPtr hWnd,        // window handle
            int nIndex,         // offset of value to set
            IntPtr newProc);    // value to set

        private static IntPtr SetWindowProc(IntPtr hWnd, int nIndex, IntPtr newProc)
        {
            return IntPtr.Size == 8 ? SetWindowLongPtr64(hWnd, nIndex, newProc)
                                    : SetWindowLong(hWnd, nIndex, newProc);
        }

        [DllImport("User32", EntryPoint = "CallWindowProc")]
        private static extern IntPtr CallWindowProc(
            IntPtr lpPrevWndFunc,   // address of previous procedure
            IntPtr hWnd,            // window handle
            uint Msg,               // message
            IntPtr wParam,          // message information
            IntPtr lParam);         // message information

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool IsWindow(IntPtr hWnd);

        public delegate void WinProcHandler(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        public event WinProcHandler WinProcEvent;  

        const int GWL_WNDPROC = -4;         // for call to SetWindowLong

        // attach this object to the window
        public IntPtr Hwnd { get { return m_hwnd; } }
        public void Attach(IntPtr hwnd)
        {
            m_hwnd = hwnd;

            m_newWndProc = new WndProc(this.OnWndProc);
            // Native code holds only the function pointer. Pinning the delegate with a GCHandle
            // keeps the garbage collector from reclaiming it while the window can still call it.
            m_gcHandle = System.Runtime.InteropServices.GCHandle.Alloc(m_newWndProc);

            //allocate a function pointer for the new WndProc.
            IntPtr WindowProcPointer = Marshal.GetFunctionPointerForDelegate(m_newWndProc);

            //set new WndProc - returns old one
            m_oldWndProc = SetWindowProc(hwnd, GWL_WNDPROC, WindowProcPointer);
        }

        public void Detach()
        {
            if (m_hwnd != IntPtr.Zero)
            {
                // The old procedure is restored before the handle is freed, so the window stops
                // calling the delegate before it becomes collectable. Clearing m_hwnd makes a
                // second Detach do nothing.
                SetWindowProc(m_hwnd, GWL_WNDPROC, m_oldWndProc);
                m_hwnd = IntPtr.Zero;
                m_gcHandle.Free();
            }
        }

        // a windows message has arrived - process them or dispatch them
        private IntPtr OnWndProc(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam)
        {
            // sometimes we get messages after the window has been destroyed -
            // so as a hack, just return IntPtr.Zero for now (we have nothing to do with message
            // we were just going to pass it back to the operating system)
            // this isn't a problem for 'toplevel' windows really - it only happens
            // if the window is closed - so this is somewhat ok.
            // PROBLEM: dont use this on a scrolling window or for sub-controls !!
            // add a check for a valid window handle here - if not, then 
            // just return IntPtr.Zero
            if (hWnd == IntPtr.Zero || !IsWindow(hWnd))
            {
                JournalWriter.WriteFYI("invalid hwnd passed to AddInJournalClient::WinProcHook::OnWndProc, returning Zero.");
                return IntPtr.Zero;
            }

            // Raise winproc event first
            if (WinProcEvent != null)
            {
                // Spy++ must catch exceptions
                try
                {
                    // Subscriber exceptions are swallowed so none propagates into the native
                    // message loop.
                    WinProcEvent(hWnd, Msg, wParam, lParam);
                }
                catch
                {
                    // Spy++ must catch exceptions
                }
            }

            // detatch when window is destroyed just to be clean.
            // remove this if you want to sublcass dialog controls
            if (Msg == WindowsAPI.WM_DESTROY)
            {
                // Detach leaves m_oldWndProc set, so WM_DESTROY itself is still forwarded below
                // after unhooking.
                Detach();
            }

            // tell windows to handle the message itself - ignore it
            // Per http://msdn.microsoft.com/msdnmag/issues/07/01/netmatters/#S6:
            //      Be aware of and handle exceptions thrown from any of the Windows
            //      message cracking methods, such as System.Windows.Forms.Message.GetLParam.
            //      These methods might raise exceptions if the window has already been
            //      partly destroyed or if Visual Studio .NET is debugging the application.
            // Handling these exceptions is important to keep the application thread
            // alive and safe to use out-of-process.
            try
            {
                return CallWindowProc(m_oldWndProc, hWnd, Msg, wParam, lParam);
            }
            catch (ArgumentException)
            {
                // Exceptions of type ArgumentException are OK on window shutdown but other
                // exceptions should not be hidden. 
                JournalWriter.WriteFYI("Exception thrown from CallWindoProc and handled in AddInJournalClient::WinProcHook::OnWndProc.");
                return IntPtr.Zero;
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // Negative codes are shown as eight hex digits, e.g. -2147467259 prints as
                // 0x80004005. Others print in decimal.
                string hex = (ex.ErrorCode < 0) ?
                               string.Format("0x{0:X8}", ex.ErrorCode) :
                               ex.ErrorCode.ToString(CultureInfo.InvariantCulture);
                System.Text.StringBuilder errorMsg = new System.Text.StringBuilder("Errorcode: " + hex);
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    errorMsg.Append(": ");
                    errorMsg.Append(ex.Message);
                }
                JournalWriter.WriteFYI("Win32 Error during message processing: " + errorMsg.ToString() + ", returning zero");
                return IntPtr.Zero;
            }
        }
    }
}
