/*
 * Dispatches Add-In journaling between the WinForms, WPF and native-window handlers, and formats
 * UI events reported back to the journal engine. Initialize must run first so both managed
 * handlers are set up. RecordWindowJournal then offers a window handle to each handler in turn,
 * and PlaybackAddInEvent offers a journal line the same way; the first handler that returns true
 * claims it. ReportWPFEvent and ReportWinFormEvent turn one control event into a six-entry string
 * array for JournalWriter.ReportUIAddinEvent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;

namespace AddInJournalClient
{
    /// <summary>
    /// Manager of Add-In journaling
    /// Call Initialize followed by RecordWindowJournal or PlaybackAddInEvent
    /// </summary>
    public class JournalManager
    {
        /// <summary>
        /// WinformJournalControl.WaitForPlaybackReady sleeps 20 ms per try, so 100 tries wait about
        /// two seconds plus message-pump time.
        /// </summary>
        internal const int MAXPOLLINGCOUNT = 100;  // retry count while waiting for playback ready.
        public static void Initialize()
        {
            WPFJournalManager.Initialize();
            WinformJournalManager.Initialize();
        }

        public static void RecordWindowJournal(string hwndString)
        {
            try
            {
                // The handle arrives as a decimal string, so "1234" becomes handle 1234. A
                // non-numeric string throws FormatException, which the catch below writes as a
                // journal comment.
                IntPtr hwnd = new IntPtr(long.Parse(hwndString));
                if (WinformJournalManager.Record(hwnd))
                {
                    return;
                }
                if (WPFJournalManager.Record(hwnd))
                {
                    return;
                }
                
                // The native handler is the fallback when neither managed handler claims the
                // window, and its result is not checked.
                NativeWindowJournalManager.Record(hwnd);
            }
            catch (Exception e)
            {
                JournalWriter.WriteComment(e.ToString());
            }
        }

        public static void PlaybackAddInEvent(string journal)
        {
            try
            {
                if (WinformJournalManager.Playback(journal))
                {
                    return;
                }
                if (WPFJournalManager.Playback(journal))
                {
                    return;
                }
                if (NativeWindowJournalManager.Playback(journal))
                {
                    return;
                }
                // This is reached when no handler recognizes the line. A playback miss is written
                // as a fatal error, while a recording failure is only a comment.
                JournalWriter.WriteFatalError("Can't parse journal: {0}", journal);
            }
            catch (Exception e)
            {
                JournalWriter.WriteFatalError(e.ToString());
            }
        }

        public static void ReportWPFEvent(System.Windows.Controls.Control control, string method, string parameters)
        {
            if( control == null )
                return;


            HwndSource windowSource = PresentationSource.FromVisual(control) as HwndSource;
            // Skip this event if the control is not hosted in a window source.
            if( windowSource == null )
                return;

            // Get parent window
            Window parentWindow = windowSource.RootVisual as System.Windows.Window;
            if( parentWindow == null )
                return;

            // Skip this event if we can't get a window name for the event (for example, a Marshal event raised on CreateNew Type).
            if( string.IsNullOrEmpty( parentWindow.Name ) && string.IsNullOrEmpty( parentWindow.Title ) )
                return;

            // The slots hold the event kind, window class, window name, control class, control id
            // and "method(parameters)". A window titled "Open File" with no Name gives "Open_File"
            // in slot 2.
            Array only_forAdp = Array.CreateInstance(typeof(string), 6);
            only_forAdp.SetValue("WpfEvent", 0);
            only_forAdp.SetValue(WPFNamingHelper.GetControlClass(parentWindow.GetType()), 1);
            only_forAdp.SetValue(((String.IsNullOrEmpty(parentWindow.Name) == false) ? parentWindow.Name : parentWindow.Title).Replace(' ','_'), 2);
            only_forAdp.SetValue(WPFNamingHelper.GetControlClass(control.GetType()), 3);
            only_forAdp.SetValue(WPFNamingHelper.GetControlJournalingId(control), 4);
            only_forAdp.SetValue(String.Format("{0}({1})", method, parameters), 5);

            JournalWriter.ReportUIAddinEvent(only_forAdp);

        }

        public static void ReportWinFormEvent(System.Windows.Forms.Control control, string method, string parameters)
        {
            // FindForm yields null for a control that is not placed on a Form, and the
            // null-conditional covers a null control. Both cases drop the event.
            Form winForm = control?.FindForm();

            // Skip this event if we can't find associated Form
            if( winForm == null )
                return;

            Array only_forAdp = Array.CreateInstance(typeof(string), 6);
            only_forAdp.SetValue("WinFormEvent", 0);
            only_forAdp.SetValue(WinformNamingHelper.GetControlClass(winForm.GetType()), 1);
            only_forAdp.SetValue(((winForm.Name.Length > 0) ? winForm.Name : winForm.Text).Replace(' ', '_'), 2);
            only_forAdp.SetValue(WinformNamingHelper.GetControlClass(control.GetType()), 3);
            only_forAdp.SetValue(control.Name.Replace(' ', '_'), 4);
            only_forAdp.SetValue(String.Format("{0}({1})", method, parameters), 5);

            JournalWriter.ReportUIAddinEvent(only_forAdp);
        }
    }
}
