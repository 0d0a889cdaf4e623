/*
 * Wraps one WinForms control for journaling: a subclass binds handlers in AddEventHandlers, and
 * those handlers call Record, which builds a text entry from the control's path, the method name
 * and its encoded arguments, writes it to the journal and reports it to JournalManager. Initialize
 * must run first, because the lazily built event installer, Record and the playback helpers all
 * read WinformControl. During playback, WaitForPlaybackReady polls until the control is visible
 * and enabled so that SetFocus can succeed.
 */
using System.Windows.Forms;
using AddInJournalEngine;

namespace AddInJournalClient
{
    public abstract class WinformJournalControl
    {
        public abstract void AddEventHandlers();
        private WinformEventInstaller m_eventInstaller;   // Event handler binder class

        internal void Initialize(Control control)
        {
            WinformControl = control;
        }

        protected WinformEventInstaller EventInstaller
        {
            get
            {
                // The installer is built once, on first access, from whatever WinformControl holds
                // at that moment, so access before Initialize binds it to null.
                if (m_eventInstaller == null)
                {
                    m_eventInstaller = new WinformEventInstaller(WinformControl);
                }
                return m_eventInstaller;
            }
        }

        protected void AddEventHandler(string eventName,string method)
        {
            EventInstaller.AddEventHandler(eventName, this, method);
        }

        /// <summary>
        /// Remove all event handlers the Add-In manager application attached.
        /// </summary>
        /// <remarks> 
        /// if you need complete customize, you can first call EventInstaller.RemoveAllEventHandler
        /// and then call EventInstaller.AddEventHandler to install yourself event handlers.
        /// </remarks>
        public virtual void RemoveEventHandlers()
        {
            EventInstaller.RemoveAllEventHandlers();
        }

        public void Record(Control control, string method, params object[] args)
        {
            // Controls without a Name produce neither a journal entry nor a report.
            if (string.IsNullOrEmpty(control.Name))
                return;

            string winformEvent = WinformNamingHelper.PathNameFromControl(control);
            string parameters = null;
            // Arguments are encoded and joined with commas; a null argument adds no text but keeps
            // its comma, so (a, null, 5) gives "Encode(a),,Encode(5)". With no arguments,
            // parameters stays null.
            if (args != null && args.Length > 0)
            {
                for (int i = 0; i < args.Length - 1; ++i)
                {
                    if (args[i] != null)
                    {
                        parameters += JournalParser.Encode(args[i].ToString());
                    }
                    parameters += ",";
                }
                if (args[args.Length - 1] != null)
                {
                    parameters += JournalParser.Encode(args[args.Length - 1].ToString());
                }
            }
            // The entry has the form path.method(parameters), for example "<path>.Click(x)" for
            // method "Click" and one argument "x".
            JournalWriter.WriteAddInEvent("{0}.{1}({2})", false, winformEvent, method, parameters);

            JournalManager.ReportWinFormEvent(control, method, parameters);
        }

        /// <summary>
        /// Record a winform control event.
        /// </summary>
        /// <param name="method">winform control event handler name</param>
        /// <param name="args">winform control event parameters</param>
        public void Record(string method, params object[] args)
        {
            Record(WinformControl, method, args);
        }

        public Control WinformControl
        {
            get; private set;
        }

        /// <summary>
        /// Get the strong-typed winform control
        /// </summary>
        /// <typeparam name="T">The specified winform control type</typeparam>
        public T Get<T>() where T : Control
        {
            // The cast throws InvalidCastException if the wrapped control is not a T.
            return (T)WinformControl;
        }

        public bool IsControlFocused(bool includeChildren = true)
        {
            return IsControlFocused(WinformControl, includeChildren);
        }

        public bool IsControlFocused(Control control, bool includeChildren = true)
        {
            if(includeChildren == false)
            {
                return control.Focused;
            }

            if (control.Focused)
            {
                return true;
            }

            // Each child is tested directly and then recursively, so a focused descendant at any
            // depth makes the result true.
            foreach (Control child in control.Controls)
            {
                if (child.Focused)
                {
                    return true;
                }

                if (IsControlFocused(child, true))
                {
                    return true;
                }
            }

            return false;
        }

        internal void WaitForPlaybackReady()
        {
            // Polls at most MAXPOLLINGCOUNT times, pumping messages and sleeping 20 ms each round,
            // and stops early once the control is both visible and enabled.
            for (int i = 0; i < AddInJournalClient.JournalManager.MAXPOLLINGCOUNT; ++i)
            {
                if (WinformControl.Visible == true && WinformControl.Enabled == true)
                {
                    break;
                }
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            // Checked again after the loop, so that running out of polls is logged as a fatal
            // error.
            if (WinformControl.Visible == false || WinformControl.Enabled == false)
            {
                JournalWriter.WriteFatalError("Winform control:{0} is invisible or disable.", WinformControl.Name);
            }
        }

        internal void SetFocus()
        {
            // Focus() will fail if the control is invisible or disabled.
            // So make sure to do WaitForPlaybackReady firstly.
            WinformControl.Focus();
        }
    }
}
