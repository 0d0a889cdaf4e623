using AddInJournalEngine;

namespace AddInJournalClient
{
    /// <summary>
    /// Derived from JournalNativeWindow to implement File dialog
    /// specific interfaces.
    /// Used for recording/playbacking File dialog events and commands
    /// </summary>
    internal class JournalFileDialog : JournalNativeWindow
    {
        /// <summary>
        /// File name read at the last OK or Cancel. WM_DESTROY compares against it so the same
        /// selection is not journaled twice.
        /// </summary>
        private string m_lastFileName;
        /// <summary>
        /// Procedures that intercepts user input on File dialog for recording purpose
        /// </summary>
        protected override void OnWinProc(nint hWnd, uint msg, nint wParam, nint lParam)
        {
            try
            {
                if (msg == WindowsAPI.WM_COMMAND)
                {
                    int commandId = WindowsAPI.LowWord(wParam);
                    if (commandId == WindowsAPI.IDOK)
                    {
                        string fileType = null;
                        // Read before recording because the dialog may still edit the name after
                        // this message; the value is also kept for the WM_DESTROY check.
                        WindowUtil.GetFileDialogFileName(NativeHandle, ref m_lastFileName, ref fileType);
                        Record("SelectFile", m_lastFileName, fileType);
                    }
                    else if (commandId == WindowsAPI.IDCANCEL)
                    {
                        string fileType = null;
                        // The name is read only to update m_lastFileName; Cancel is journaled
                        // without arguments.
                        WindowUtil.GetFileDialogFileName(NativeHandle, ref m_lastFileName, ref fileType);
                        Record("Cancel");
                    }
                }
                else if (msg == WindowsAPI.WM_DESTROY)
                {
                    string fileName = null, fileType = null;
                    WindowUtil.GetFileDialogFileName(NativeHandle, ref fileName, ref fileType);
                    // Catches selections that close the dialog without an OK command seen here,
                    // e.g. a double-clicked file, and records them once.
                    if (string.Compare(m_lastFileName, fileName) != 0)
                    {
                        Record("SelectFile", fileName, fileType);    
                    }
                }
            }
            catch (System.Exception e)
            {
                JournalWriter.WriteComment("{0}", e.ToString());
            }
        }

        /// <summary>
        /// Select the given file in the dialog
        /// </summary>
        private void SelectFile(string file)
        {
            // Placeholder file type passed when the journal entry has only a file name.
            SelectFile(file, "???ABC???");
        }
        /// <summary>
        /// Select the given file in the dialog
        /// </summary>
        private void SelectFile(string file, string fileType)
        {          
            string _dataFile = file;
            // Relative journal paths are resolved against the playback folder so a recorded
            // journal can run from another location.
            if (!System.IO.Path.IsPathRooted(file))
                _dataFile = System.IO.Path.Combine(DataSharing.PlaybackPath, file);

            System.IO.FileInfo fInfo = new System.IO.FileInfo(_dataFile);
            string dataFolder = System.IO.Path.GetDirectoryName(_dataFile);
            // The folder is created so the dialog accepts the path even when the replay machine
            // lacks it.
            if (System.IO.Directory.Exists(dataFolder) == false)
                System.IO.Directory.CreateDirectory(dataFolder);
      
            WindowUtil.SetFileDialogFileName(NativeHandle, fInfo.FullName, fileType);
            // Gives the dialog a second to take in the new name before OK is pressed.
            System.Threading.Thread.Sleep(1000);
            ClickDialogButton(WindowsAPI.IDOK);
        }

        /// <summary>
        /// Clicks the "Cancel" button in the dialog
        /// </summary>
        private void Cancel()
        {
            ClickDialogButton(WindowsAPI.IDCANCEL);
        }
    }
}
