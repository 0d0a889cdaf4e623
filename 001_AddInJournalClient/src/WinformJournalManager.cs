/*
 * Maps WinForms control types to journal wrapper types and keeps one wrapper per live control
 * instance. Recording starts from Record(hwnd), which walks a form's control tree, creates
 * wrappers with their event handlers attached, and follows controls added or removed later.
 * Playback parses one journal line, resolves the target control through WinformNamingHelper, gets
 * its wrapper, and invokes the named action on it by reflection. Both maps are static, shared by
 * recording and playback, and are only trimmed when a recorded form closes or a control leaves its
 * parent.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using AddInJournalEngine;
using System.Windows.Automation;

namespace AddInJournalClient
{
    /// <summary>
    /// WinformJournalManager class.
    /// </summary>
    static class WinformJournalManager
    {
        /// <summary>
        /// Manager the Control with JournalableControl
        /// </summary>
        public static void Initialize()
        {
            // Button
            Register(typeof(System.Windows.Forms.Button), typeof(WinformJournalButton));
            // CheckBox
            Register(typeof(System.Windows.Forms.CheckBox), typeof(WinformJournalCheckBox));
            // CheckedListBox
            Register(typeof(System.Windows.Forms.CheckedListBox), typeof(WinformJournalCheckedListBox));
            // ComboBox
            Register(typeof(System.Windows.Forms.ComboBox), typeof(WinformJournalComboBox));
            // DataGridView
            Register(typeof(System.Windows.Forms.DataGridView), typeof(WinformJournalDataGridView));
            // Form
            Register(typeof(System.Windows.Forms.Form), typeof(WinformJournalForm));
            // ListBox
            Register(typeof(System.Windows.Forms.ListBox), typeof(WinformJournalListBox));
            // ListView
            Register(typeof(System.Windows.Forms.ListView), typeof(WinformJournalListView));
           // Menu
            Register(typeof(System.Windows.Forms.MenuStrip), typeof(WinformJournalMenuStrip));
            // NumericUpDown
            Register(typeof(System.Windows.Forms.NumericUpDown), typeof(WinformJournalNumericUpDown));
            // Picture
            Register(typeof(System.Windows.Forms.PictureBox), typeof(WinformJournalPictureBox));
            // PropertyGrid
            Register(typeof(System.Windows.Forms.PropertyGrid), typeof(WinformJournalPropertyGrid));
            // RadioButton
            Register(typeof(System.Windows.Forms.RadioButton), typeof(WinformJournalRadioButton));
            // Tab
            Register(typeof(System.Windows.Forms.TabControl), typeof(WinformJournalTabControl));
            // TextBox
            Register(typeof(System.Windows.Forms.TextBox), typeof(WinformJournalTextBox));
            // Tool
            Register(typeof(System.Windows.Forms.ToolStrip), typeof(WinformJournalToolStrip));
            // TreeView
            Register(typeof(System.Windows.Forms.TreeView), typeof(WinformJournalTreeView));

            // Runs after the built-in registrations, so any Register call the loader makes
            // replaces a built-in mapping for the same control type instead of failing.
            WinFormJournalControlsLoader.Load();
        }

        /// <summary>
        /// Register custom's Control type (only for RMA AddIn)
        /// </summary>
        /// <param name="control">Control type </param>
        /// <param name="journalControl">JournalableControl type</param>
        public static void Register(Type control, Type journalControl)
        {
            // A second registration for the same control type overwrites the first; Dictionary.Add
            // alone would throw on the duplicate key.
            if (JournalControlTypesMap.ContainsKey(control))
            {
                JournalControlTypesMap[control] = journalControl;
            }
            else
            {
                JournalControlTypesMap.Add(control, journalControl);
            }
        }

        /// <summary>
        /// Keyed by exact control type. GetOrCreateJournalControl walks base types, so one entry
        /// also covers every subclass that has no closer entry of its own.
        /// </summary>
        private static IDictionary<Type, Type> JournalControlTypesMap = new Dictionary<Type, Type>();
        /// <summary>
        /// Keyed by control instance, holding one wrapper per control. Entries are removed only in
        /// RemoveEventHandlersRecursive.
        /// </summary>
        private static IDictionary<Control, WinformJournalControl> JournalControlsMap = new Dictionary<Control, WinformJournalControl>();

        /// <summary>
        /// Get a Control's corresponding JournalableControl(only for RMA AddIn)
        /// </summary>
        /// <param name="control">Control type</param>
        /// <returns>JournalableControl type</returns>
        public static WinformJournalControl GetJournalControl(Control control)
        {
            // Only looks up; unlike GetOrCreateJournalControl it never creates a wrapper, so it
            // returns null for any control that has not been wrapped yet.
            if (JournalControlsMap.ContainsKey(control))
            {
                return JournalControlsMap[control];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Create a JournaledControl for the Control based on
        /// the knowledge registered in the Manager
        /// Manager to manage the real Control
        /// return true: created a journaled Control
        /// false: do nothing
        /// </summary>
        /// <param name="control"></param>
        /// <returns>create a WinformJournalControl object</returns>
        public static WinformJournalControl GetOrCreateJournalControl(Control control, bool record = false)
        {
            // Any exception, including one thrown by the wrapper's constructor, Initialize or
            // AddEventHandlers, is written as a journal comment and yields null.
            try
            {
                // Already created a journaled control
                if (JournalControlsMap.ContainsKey(control))
                {
                    return JournalControlsMap[control];
                }

                Type journalControlType = null;
                Type cType = control.GetType();

                // Follow other Control types
                for (; !cType.Equals(typeof(Control)); cType = cType.BaseType)
                {
                    // The closest registered ancestor wins. For a class MyButton derived from
                    // Button with no entry of its own, MyButton misses, its base Button hits, and
                    // WinformJournalButton is chosen. The loop stops before reaching Control
                    // itself, so a plain Control is never matched.
                    if (JournalControlTypesMap.ContainsKey(cType))
                    {
                        journalControlType = JournalControlTypesMap[cType];
                        break;
                    }
                }

                // Find no suitable Journaled Control types
                if (null == journalControlType)
                {
                    return null;
                }

                WinformJournalControl jc = (WinformJournalControl)Activator.CreateInstance(journalControlType);
                // The wrapper goes into the map before Initialize runs.
                JournalControlsMap.Add(control, jc);
                jc.Initialize(control);
                // Only the recording path passes true. Playback creates the wrapper without
                // attaching event handlers, so the actions it replays are not journaled again.
                if (record)
                {
                    jc.AddEventHandlers();
                }
                return jc;
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }

            return null;
        }

        /// <summary>
        /// Process recording of a control
        /// report true if handled the hwnd
        /// </summary>
        /// <param name="hwnd"></param>
        /// <returns></returns>
        public static bool Record(IntPtr hwnd)
        {
            // Control.FromHandle returns null for a window that has no WinForms control behind it;
            // such a handle is reported back as not handled.
            Control control = Control.FromHandle(hwnd);

            if (control != null)
            {
                Form form = control as Form;

                if (form != null)
                {
                    RecordForm(form);
                }

                // Any managed control counts as handled, but only a Form starts recording; other
                // controls are reached through their form's tree.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Process playback of a control.
        /// Report true if processed.
        /// </summary>
        /// <param name="journal"></param>
        /// <returns></returns>
        public static bool Playback(string journal)
        {
            // target control path
            var parts = JournalParser.SplitWithDot(journal);
            string methodName = JournalParser.GetMethodName(parts[0]);
            // Only lines whose first segment names a Form accept this handler, i.e.
            // "WinformWindow", the name GetControlClass gives Form. Any other line returns false
            // so another handler can try it.
            if (!methodName.Equals(WinformNamingHelper.GetControlClass(typeof(Form))))
            {
                return false;
            }

            // Joins the leading segments, bounds 0 and parts.Count - 2, back into a control path;
            // the final segment holds the action and its arguments.
            string controlPathName = JournalParser.CombineWithDot(parts, 0, parts.Count - 2);

            Control control = WinformNamingHelper.ControlFromPathName(controlPathName);
            if (null == control)
            {
                JournalWriter.WriteFatalError("Can't find the control with name: {0}", controlPathName);
                // From here on, failures still return true: the line belonged to this manager, so
                // the error is logged as fatal instead of passing the line to another handler.
                return true;
            }
            WinformJournalControl wc = GetOrCreateJournalControl(control);
            if (null == wc)
            {
                // report control can't support, abort playback for now
                JournalWriter.WriteFatalError("Can't find the Journal Control with name: {0}", controlPathName);
                return true;
            }

            string actionName = JournalParser.GetMethodName(parts[parts.Count - 1]);
            var parameters = JournalParser.GetMethodParameters(parts[parts.Count - 1]);

            try
            {
                wc.WaitForPlaybackReady();
                wc.SetFocus();
                // An empty argument list parses as one empty string, so "Click()" gives a single
                // "" and is invoked with no arguments rather than with one empty argument.
                if (1 == parameters.Count && string.IsNullOrEmpty(parameters[0]))
                {
                    // play back without parameters
                    ReflectionUtil.Invoke(wc, actionName);
                }
                else
                {
                    string[] p = new string[parameters.Count];
                    parameters.CopyTo(p, 0);
                    ReflectionUtil.Invoke(wc, actionName, p);
                }
            }
            catch (Exception ex)
            {
                JournalWriter.WriteFatalError("{0}", ex.ToString());
            }

            return true;
        }

        private static void RecordForm(Form form)
        {
            try
            {
                // The Closed handler later removes the handlers and map entries for the whole
                // tree. Without it the static map would keep the closed form's controls alive.
                form.Closed += OnFormClosed;
                AddEventHandlersRecursive(form);
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        private static void OnFormClosed(object sender, EventArgs e)
        {
            try
            {
                RemoveEventHandlersRecursive((Control)sender);
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        private static void RemoveEventHandlersRecursive(Control control)
        {
            if (null == control)
            {
                return;
            }

            if (JournalControlsMap.ContainsKey(control))
            {
                // Unsubscribes only for controls that have a map entry, mirroring the subscription
                // made when the wrapper was created.
                control.ControlAdded -= OnControlAdded;
                control.ControlRemoved -= OnControlRemoved;
                // The control is already in the map here, so this returns the existing wrapper
                // instead of creating one.
                WinformJournalControl jc = GetOrCreateJournalControl(control);
                jc.RemoveEventHandlers();
                JournalControlsMap.Remove(control);
            }

            foreach (Control c in control.Controls)
            {
                RemoveEventHandlersRecursive(c);
            }
        }

        private static void AddEventHandlersRecursive(Control control)
        {
            if (null == control)
            {
                return;
            }

            // The Control in JournalControlTypesMap will recieve events
            if (!JournalControlsMap.ContainsKey(control))
            {
                GetOrCreateJournalControl(control, true);

                // walk around for dynamic changed panel children
                control.ControlAdded += OnControlAdded;
                control.ControlRemoved += OnControlRemoved;
            }

            foreach (Control c in control.Controls)
            {
                AddEventHandlersRecursive(c);
            }
        }

        private static void OnControlAdded(System.Object sender, ControlEventArgs e)
        {
            AddEventHandlersRecursive(e.Control);
        }

        private static void OnControlRemoved(object sender, ControlEventArgs e)
        {
            RemoveEventHandlersRecursive(e.Control);
        }
    }
}
