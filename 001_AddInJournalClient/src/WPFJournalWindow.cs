/*
 * Records the user closing a WPF window and replays it. A hook on the window's HwndSource records
 * Close when a system close command arrives. On replay, Close closes the window.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace AddInJournalClient
{
    class WPFJournalWindow : WPFJournalControl
    {
        public override void AddEventHandlers()
        {
            HwndSource source = PresentationSource.FromVisual(Get<Window>()) as HwndSource;
            // Without a presentation source no hook is installed, so closes of this window are not
            // recorded.
            if (source is null)
                return;
            source.AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            try
            {
                if (msg == WindowsAPI.WM_SYSCOMMAND && wParam == WindowsAPI.SC_CLOSE)
                {
                    Record("Close");
                }
            }
            catch (Exception e1)
            {
                JournalWriter.WriteComment(e1.ToString());
            }

            // Returning zero without setting handled leaves the message to normal processing, so
            // the window still closes.
            return IntPtr.Zero;
        }

        void Close()
        {
            Window window = Get<Window>();
            window.Close();
        }
    }
}
