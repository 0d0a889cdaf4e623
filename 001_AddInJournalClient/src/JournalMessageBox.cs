using AddInJournalEngine;

namespace AddInJournalClient
{
    /// <summary>
    /// Derived from JournalNativeWindow to implement MessageBox
    /// specific interfaces.
    /// Used for recording/playbacking MessageBox events and commands
    /// </summary>
    internal class JournalMessageBox : JournalNativeWindow
    {
        /// <summary>
        /// Values match the standard Win32 dialog command IDs (IDOK = 1 through IDNO = 7), so they
        /// can be cast to and from WM_COMMAND IDs.
        /// </summary>
        enum MsgBoxIdEnum
        {
            OK = 1,
            Cancel,
            Abort,
            Retry,
            Ignore,
            Yes,
            No,
        }
        /// <summary>
        /// Procedures that intercepts user input on MessageBox for recording purpose
        /// </summary>
        protected override void OnWinProc(nint hWnd, uint msg, nint wParam, nint lParam)
        {
            try
            {
                if (msg == WindowsAPI.WM_COMMAND)
                {
                    int commandId = WindowsAPI.LowWord(wParam);
                    // Only the seven known button IDs are recorded; other commands, e.g. help, are
                    // ignored.
                    if (commandId >= (int)MsgBoxIdEnum.OK && commandId <= (int)MsgBoxIdEnum.No)
                    {
                        // Recorded as the enum name, e.g. "Yes", which Click parses back at
                        // replay.
                        Record("Click", (MsgBoxIdEnum)commandId);
                    }
                }   
            }
            catch (System.Exception e)
            {
                JournalWriter.WriteComment("{0}", e.ToString());
            }
        }

        /// <summary>
        /// Clicks the MessageBox button
        /// </summary>
        private void Click(string controlId)
        {
            // Throws for a name outside MsgBoxIdEnum; the playback caller reports it as a fatal
            // error.
            int id = (int)System.Enum.Parse(typeof(MsgBoxIdEnum), controlId);
            ClickDialogButton(id);
        }
    }
}
