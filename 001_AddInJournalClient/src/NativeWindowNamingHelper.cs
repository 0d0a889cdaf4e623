/*
 * Translates between native dialog handles and the textual window names used in journal entries,
 * in both directions. NameFromWinHandle builds a name such as MessageBox(type,title) or
 * FolderBrowser(title) from a live handle. WinHandleFromName parses such a name and asks
 * ThreadWindows for an open window with that title. IsSupported lets playback decide whether an
 * entry belongs to a native dialog at all.
 */
using System;
using System.Collections.Generic;

using ThisAssembly = AddInJournalClient.AssemblyInfo;

namespace AddInJournalClient
{
    /// <summary>
    /// Handles naming of native window 
    /// </summary>
    internal static class NativeWindowNamingHelper
    {
        /// <summary>
        /// These prefixes are matched with ordinal, case-sensitive Equals, so a name is recognised
        /// only if its prefix is exactly one of these three strings.
        /// </summary>
        static private readonly string messageBox_str = "MessageBox";
        static private readonly string fileDlg_str = "FileDialog";
        static private readonly string folderBrowser_str = "FolderBrowser";

        /// <summary>
        /// Indicates whether native name supports recording/playbacking
        /// </summary>
        static public bool IsSupported(string winName)
        {
            // Only the part GetMethodName extracts, the text before the argument list, is
            // compared; the arguments are not checked here.
            string name = AddInJournalEngine.JournalParser.GetMethodName(winName);
            return name.Equals(messageBox_str) ||
                   name.Equals(fileDlg_str) ||
                   name.Equals(folderBrowser_str);
        }
        /// <summary>
        /// Gets the native window name from window handle
        /// </summary>
        static public string NameFromWinHandle(IntPtr hwnd)
        {
            if (AddInJournalEngine.WindowUtil.IsMessageBox(hwnd))
            {
                // NOTE: add two attributes to make sure DIV dictionay is unique.
                // 1: Dialog Box
                // 2: Button in MessageBox
                AddInJournalEngine.MessageBoxEnum msgType = AddInJournalEngine.WindowUtil.GetMessageBoxType(hwnd);
                string className = AddInJournalEngine.WindowUtil.GetClassName(hwnd);
                string title = AddInJournalEngine.WindowUtil.GetTitle(hwnd);
                // The type and the encoded title form the two arguments; WinHandleFromName later
                // reads the title back as the second one.
                return String.Format("{0}({1},{2})", messageBox_str, msgType, AddInJournalEngine.JournalParser.Encode(title));
            }
            else if (AddInJournalEngine.WindowUtil.IsFileDialog(hwnd))
            {
                AddInJournalEngine.FileDialogEnum dlgType = AddInJournalEngine.WindowUtil.GetFileDialogType(hwnd);
                string className = AddInJournalEngine.WindowUtil.GetClassName(hwnd);
                string title = AddInJournalEngine.WindowUtil.GetTitle(hwnd);
                return String.Format("{0}({1},{2})", fileDlg_str, dlgType, AddInJournalEngine.JournalParser.Encode(title));
            }
            else if (AddInJournalEngine.WindowUtil.IsFolderBrowser(hwnd))
            {
                string title = AddInJournalEngine.WindowUtil.GetTitle(hwnd);
                // A folder browser name carries only the title, so here the title is the first
                // argument.
                return String.Format("{0}({1})", folderBrowser_str, AddInJournalEngine.JournalParser.Encode(title));
            }
            return null;
        }

        /// <summary>
        /// Gets the native window handle from native window name
        /// This is the "helper" for native dialog during playback process
        /// </summary>
        static public IntPtr WinHandleFromName(string winName)
        {
            string name = AddInJournalEngine.JournalParser.GetMethodName(winName);
            IList<string> parameters = AddInJournalEngine.JournalParser.GetMethodParameters(winName);
            if (name.Equals(messageBox_str))
            {
                AddInJournalEngine.ThreadWindows th = new AddInJournalEngine.ThreadWindows();
                // The first argument, the type written by NameFromWinHandle, plays no part in the
                // lookup; only the title in parameters[1] does.
                return th.FindMessageBox(parameters[1]);
            }
            else if (name.Equals(fileDlg_str))
            {
                AddInJournalEngine.ThreadWindows th = new AddInJournalEngine.ThreadWindows();
                return th.FindFileDialog(parameters[1]);
            }
            else if (name.Equals(folderBrowser_str))
            {
                AddInJournalEngine.ThreadWindows th = new AddInJournalEngine.ThreadWindows();
                // Example: FolderBrowser("Pick") gives parameters[0] as the title.
                return th.FindFolderBrowser(parameters[0]);
            }
            // Zero makes Playback report that the window can't be found.
            return IntPtr.Zero;
        }
    }
}
