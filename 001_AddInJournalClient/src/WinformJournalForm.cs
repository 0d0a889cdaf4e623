/*
 * Records when the user closes a WinForms form through its system close command, and closes that
 * form on replay. A window-procedure hook passes every message to OnWinProc, which records "Close"
 * only for the close command. The private Close method, named like the recorded entry, closes the
 * form.
 */
using System;
using System.Windows.Forms;

namespace AddInJournalClient
{
    internal class WinformJournalForm : WinformJournalControl
    {
        public override void AddEventHandlers()
        {
            // Add WinProc hook to detect clicking of X
            WinProcHook hook = new WinProcHook();
            hook.WinProcEvent += OnWinProc;
            hook.Attach(WinformControl.Handle);
        }

        private void OnWinProc(nint hWnd, uint Msg, nint wParam, nint lParam)
        {
            try
            {
                // Clicking the title-bar X arrives as WM_SYSCOMMAND with wParam SC_CLOSE, so other
                // messages are ignored.
                if (Msg == WindowsAPI.WM_SYSCOMMAND && wParam == WindowsAPI.SC_CLOSE)
                {
                    Record("Close");
                }
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment("{0}", ex.ToString());
            }
        }

        private void Close()
        {
            Get<Form>().Close();
        }
    }
}
