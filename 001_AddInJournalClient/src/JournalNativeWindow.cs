using System;
using System.Collections.Generic;
using AddInJournalEngine;
using ThisAssembly = AddInJournalClient.AssemblyInfo;

#pragma warning disable 0169
#pragma warning disable 0108
namespace AddInJournalClient
{
    /// <summary>
    /// Base class for all native window control recording/playbacking
    /// </summary>
    internal abstract class JournalNativeWindow
    {
        /// <summary>
        /// The window procedure that intercepts all calls relevant to controls
        /// hosted by this window
        /// Subclass should override this function to record/playback commands
        /// </summary>
		#pragma warning disable IDE1006
        protected abstract void OnWinProc(nint hWnd, uint msg,                           
                                          nint wParam, nint lParam);
		#pragma warning restore IDE1006
        /// <summary>
        /// Installs to call window procedure of the subclass
        /// </summary>
        private void HookMSG(nint hwnd)
        {
            // The hook object is referenced only through its event subscription.
            WinProcHook proc = new WinProcHook();
            proc.WinProcEvent += OnWinProc;
            proc.Attach(hwnd);
        }

        /// <summary>
        /// Sets the native window handle and optionally hooks its window procedure
        /// </summary>
        internal void Initialize(nint hwnd, bool hook)
        {
            NativeHandle = hwnd;
            if (hook)
            {
                HookMSG(NativeHandle);        
            }
        }

        /// <summary>
        /// Gets the native window handle.
        /// </summary>
        protected nint NativeHandle { get; private set; }

        /// <summary>
        /// Records a journal string. This must be called in a formatted way.
        /// For example, in the case of a ListBox:
        ///     Record("SelectItems", item1, item2, item3 ... itemN);
        /// </summary>
        public void Record(string method, params object[] args)
        {
            // The window name is built at record time so playback can find the same dialog again
            // by type and title.
            string name = NativeWindowNamingHelper.NameFromWinHandle(NativeHandle);
            string arguments = null;
            if (args != null && args.Length > 0)
            {
                // Every argument but the last gets a trailing comma, so three args produce
                // "a,b,c". A null argument leaves an empty slot but keeps its comma, so positions
                // are preserved.
                for (int i = 0; i < args.Length - 1; i++)
                {
                    if (args[i] != null)
                        arguments += AddInJournalEngine.JournalParser.Encode(args[i].ToString());
                    arguments += ",";
                }
                if (args[args.Length - 1] != null)
                    arguments += AddInJournalEngine.JournalParser.Encode(args[args.Length - 1].ToString());
            }

            // Produces lines such as MessageBox(type,title).Click(Yes), the format Playback splits
            // apart.
            JournalWriter.WriteAddInEvent("{0}.{1}({2})", true, name, method, arguments);        
        }

        /// <summary>
        /// Clicks dialog button specified by the button ID
        /// </summary>
        protected void ClickDialogButton(int buttonId)
        {
            nint idButton = WindowsAPI.GetDlgItem(NativeHandle, buttonId);
            int retryCountOnDelay = 0;
            // Waits up to 100 × 20 ms = 2 s for the button to become visible and enabled.
            while (retryCountOnDelay < 100 && (!WindowsAPI.IsWindowVisible(idButton) || !WindowsAPI.IsWindowEnabled(idButton)))
            {
                System.Threading.Thread.Sleep(20);
                retryCountOnDelay++;
            }
            if (!WindowsAPI.IsWindowVisible(idButton) || !WindowsAPI.IsWindowEnabled(idButton))
            {
                // Reports the error but still sends the click below.
                JournalWriter.WriteFatalError("The button ID:{0} is invisible or disable", buttonId);
            }
            WindowsAPI.SetFocus(idButton);
            // A notification code of 0 makes the command look like a user click to the dialog.
            int wCode = 0; //user clicked
            WindowsAPI.SendMessage(NativeHandle, WindowsAPI.WM_COMMAND, WindowsAPI.MakeWParam(buttonId, wCode), idButton);            
        }
    }
    
    /// <summary>
    /// Handling native window recording
    /// </summary>
    internal class NativeWindowJournalManager
    {
        /// <summary>
        /// Recording native window.
        /// hwnd: handle to native window
        /// </summary>
        static public bool Record(nint hwnd)
        {
            // Checks run in this order; a window matching several tests is treated as the first
            // match.
            if (WindowUtil.IsMessageBox(hwnd))
            {
                JournalMessageBox messageBox = new JournalMessageBox();
                messageBox.Initialize(hwnd, true);
                return true;
            }
            if (WindowUtil.IsFileDialog(hwnd))
            {
                JournalFileDialog fileDlg = new JournalFileDialog();
                fileDlg.Initialize(hwnd, true);
                return true;
            }
            if (WindowUtil.IsFolderBrowser(hwnd))
            {
                JournalFolderBrowser folderBrowser = new JournalFolderBrowser();
                folderBrowser.Initialize(hwnd, true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Construct JournalNativeWindow from hwnd.
        /// This just construct JournalNativeWindow, but not hooking its winproc.
        /// The caller must do that.
        /// </summary>
        static public JournalNativeWindow GetJournalNativeWindow(nint hwnd)
        {
            if (WindowUtil.IsMessageBox(hwnd))
            {
                JournalMessageBox messageBox = new JournalMessageBox();
                messageBox.Initialize(hwnd, false);
                return messageBox;
            }
            if (WindowUtil.IsFileDialog(hwnd))
            {
                JournalFileDialog fileDlg = new JournalFileDialog();
                fileDlg.Initialize(hwnd, false);
                return fileDlg;
            }
            if (WindowUtil.IsFolderBrowser(hwnd))
            {
                JournalFolderBrowser folderBrowser = new JournalFolderBrowser();
                folderBrowser.Initialize(hwnd, false);
                return folderBrowser;
            }
            return null;
        }
        
        /// <summary>
        /// Plays back native window.
        /// Determines whether the input is the native window journal and 
        /// calls the corresponding command.
        /// </summary>
        static public bool Playback(string journal)
        {
            // The part before the first dot names the window; the last part holds the method call.
            IList<string> splitWithDot = JournalParser.SplitWithDot(journal);
            //Eg: Handling input such as MessageBox(_32768,"Login.LoginStatus").Click(Yes)
            if (!NativeWindowNamingHelper.IsSupported(splitWithDot[0]))
            {
                return false; 
            }
            IntPtr hwnd = NativeWindowNamingHelper.WinHandleFromName(splitWithDot[0]);
            if (hwnd == IntPtr.Zero)
            {
                JournalWriter.WriteFatalError("Can't find the window for journal: {0}.", journal);
                // Returns true because the journal line belonged to a native window even though it
                // could not be replayed.
                return true;
            }
            JournalNativeWindow nativeWindow = GetJournalNativeWindow(hwnd);

            string method = JournalParser.GetMethodName(splitWithDot[splitWithDot.Count - 1]);
            IList<string> splitWithComma = JournalParser.GetMethodParameters(splitWithDot[splitWithDot.Count - 1]);
            try
            {
                // An empty argument list parses as one empty string, so the method is invoked with
                // no parameters.
                if (splitWithComma.Count == 1 && string.IsNullOrEmpty(splitWithComma[0]))
                {
                   ReflectionUtil.Invoke(nativeWindow, method);
                }
                else 
                {
                    string[] arrParameters = new string[splitWithComma.Count];
                    // Arguments are passed as strings; overloads are chosen by count, e.g.
                    // SelectFile(file) vs SelectFile(file, type).
                    splitWithComma.CopyTo(arrParameters, 0);
                    //A bit hacky due to the 'params object[] args' 
                    ReflectionUtil.Invoke(nativeWindow, method, arrParameters);
                }
            }
            catch (System.Exception e)
            {
                JournalWriter.WriteFatalError("{0}", e.ToString());
            }
            return true;
        }
    }
}
