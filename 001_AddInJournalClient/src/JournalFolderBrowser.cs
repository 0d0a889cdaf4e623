using AddInJournalEngine;

namespace AddInJournalClient
{
    /// <summary>
    /// Derived from JournalNativeWindow to implement Folder Browser
    /// specific interfaces.
    /// Used for recording/playbacking Folder Browser events and commands
    /// </summary>
    internal class JournalFolderBrowser : JournalNativeWindow
    {
        /// <summary>
        /// Procedures that intercepts user input on Folder Browser for recording purpose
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
                        string folder = null;
                        // Records only when a path can be read; OK with no resolvable folder
                        // writes no entry.
                        if (WindowUtil.GetFolderBrowserPath(hWnd, ref folder))        
                        {
                            Record("SelectFolder", folder);
                        }
                    }
                    else if (commandId == WindowsAPI.IDCANCEL)
                    {
                        Record("Cancel");
                    }
                    
                }  
            }
            catch (System.Exception e)
            {
                JournalWriter.WriteComment("{0}", e.ToString());
            }
        }

        /// <summary>
        /// Select the given folder
        /// </summary>
        private void SelectFolder(string folder)
        {
            string _dataFolder = folder;
            // Relative paths resolve against the playback folder, and missing folders are created
            // so the browser can select them.
            if (!System.IO.Path.IsPathRooted(folder))
                _dataFolder = System.IO.Path.Combine(DataSharing.PlaybackPath, folder);

            System.IO.DirectoryInfo _directoryInfo = new System.IO.DirectoryInfo(_dataFolder);
            if (!_directoryInfo.Exists)
                _directoryInfo.Create();
   
            WindowUtil.SetFolderBrowserPath(NativeHandle, _directoryInfo.FullName);
            // Pause so the browser settles on the new path before OK is sent.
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
