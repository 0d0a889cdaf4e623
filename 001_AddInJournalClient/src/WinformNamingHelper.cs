/*
 * Builds and resolves the text paths that journal lines use to name WinForms controls.
 * PathNameFromControl writes a form segment, plus a segment for a child control that gives its
 * class name, its position among same-named controls and its encoded name. ControlFromPathName
 * reads such a path back: it finds a top-level window, then optionally a child at that position.
 * GetControlClass supplies the class names used in both directions and in Playback's form check.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AddInJournalEngine;

namespace AddInJournalClient
{
    /// <summary>
    /// WinformNamingHelper class .
    /// </summary>
    internal class WinformNamingHelper
    {
        /// <summary>
        /// Get control name
        /// </summary>
        /// <param name="myType">The type of control</param>
        /// <returns>The name of control</returns>
        public static string GetControlClass(Type myType)
        {
            // The checks run in order and the first match wins, so derived types must come before
            // their bases. CheckedListBox derives from ListBox and MenuStrip from ToolStrip, and
            // each is tested ahead of its base. Moving the base test first would label them
            // WinformListBox or WinformToolStrip.
            string className = myType.Name;

            // Only if the control type must include in the list
            if (typeof(Form).IsAssignableFrom(myType))
            {
                className = "WinformWindow";
            }
            else if (typeof(ComboBox).IsAssignableFrom(myType))
            {
                className = "WinformComboBox";
            }
            else if (typeof(RadioButton).IsAssignableFrom(myType))
            {
                className = "WinformRadioButton";
            }
            else if (typeof(Button).IsAssignableFrom(myType))
            {
                className = "WinformButton";
            }
            else if (typeof(TextBox).IsAssignableFrom(myType))
            {
                className = "WinformTextBox";
            }
            else if (typeof(CheckBox).IsAssignableFrom(myType))
            {
                className = "WinformCheckBox";
            }
            else if (typeof(TreeView).IsAssignableFrom(myType))
            {
                className = "WinformTreeView";
            }
            else if (typeof(CheckedListBox).IsAssignableFrom(myType))
            {
                className = "WinformCheckedListBox";
            }
            else if (typeof(ListBox).IsAssignableFrom(myType))
            {
                className = "WinformListBox";
            }
            else if (typeof(ListView).IsAssignableFrom(myType))
            {
                className = "WinformListView";
            }
            else if (typeof(DataGridView).IsAssignableFrom(myType))
            {
                className = "WinformDataGridView";
            }
            else if (typeof(PictureBox).IsAssignableFrom(myType))
            {
                className = "WinformPictureBox";
            }
            else if (typeof(PropertyGrid).IsAssignableFrom(myType))
            {
                className = "WinformPropertyGrid";
            }
            else if (typeof(MenuStrip).IsAssignableFrom(myType))
            {
                className = "WinformMenuStrip";
            }
            else if (typeof(ToolStrip).IsAssignableFrom(myType))
            {
                className = "WinformToolStrip";
            }
            else if (typeof(TabControl).IsAssignableFrom(myType))
            {
                className = "WinformTabControl";
            }
            else
            {
                // Unlisted types keep their own name with a prefix. A Label becomes
                // "WinformLabel".
                className = "Winform" + className;
            }

            return className;
        }

        /// <summary>
        /// According to control instance refactoring control path
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public static string PathNameFromControl(Control control)
        {
            // find the containt Form(parent or owner)
            Form form = control.FindForm();
            if (null == form)
            {
                // With no containing form, the empty string returned here gives the control no
                // path.
                JournalWriter.WriteComment("Method PathNameFromControl, control.FindForm() return null");
                return string.Empty;
            }
            if (control != form)
            {
                // The recursive Find collects every descendant that shares the control's Name, and
                // the control's position in that array tells duplicates apart. For a second
                // "okButton" nested in another panel, the index is 1, giving e.g.
                // "WinformWindow(MainForm,Title).WinformButton(1,okButton)". The control name and
                // form text pass through Encode; the form's Name does not.
                Control[] controlMatchList = form.Controls.Find(control.Name, true);
                int index = Array.IndexOf(controlMatchList, control);
                return string.Format("{0}({1},{2}).{3}({4},{5})",
                            GetControlClass(form.GetType()),
                            form.Name,
                            JournalParser.Encode(form.Text),
                            GetControlClass(control.GetType()),
                            index,
                            JournalParser.Encode(control.Name));
            }

            return string.Format("{0}({1},{2})",
                    GetControlClass(form.GetType()),
                    form.Name,
                    JournalParser.Encode(form.Text));
        }

        /// <summary>
        /// Get control name by path
        /// </summary>
        /// <param name="pathName">The path name of control </param>
        /// <returns>Control object</returns>
        public static Control ControlFromPathName(string pathName)
        {
            try
            {
                IList<string> commands = JournalParser.SplitWithDot(pathName);
                // for Main Window
                IList<string> parameters = JournalParser.GetMethodParameters(commands[0]);
                // The first parameter of the window segment is decoded and used as the search key
                // for the top-level window. The second is used only in the error message.
                string mainWindowText = parameters[0];
                string mainWindowName = parameters[1];
                mainWindowText = JournalParser.Decode(mainWindowText);

                ThreadWindows tw = new ThreadWindows();
                IntPtr hwnd = tw.FindByName(mainWindowText);
                if (IntPtr.Zero == hwnd)
                {
                    JournalWriter.WriteFatalError("Can't find window with title:" + mainWindowName);
                    return null;
                }

                Form form = Control.FromHandle(hwnd) as Form;

                // for custom Control
                if (2 == commands.Count)
                {
                    IList<string> paramters = JournalParser.GetMethodParameters(commands[1]);
                    string targetIndex = paramters[0];
                    string targetControlName = paramters[1];
                    Control[] foundControls = form.Controls.Find(targetControlName, true);
                    if (0 == foundControls.Length)
                    {
                        JournalWriter.WriteFatalError("Can't find control with name:" + targetControlName);
                        return null;
                    }
                    // The index picks among the same-named matches, in the order that Find returns
                    // them. A non-numeric or out-of-range index throws, which the catch below logs
                    // as fatal before returning null.
                    int index = int.Parse(targetIndex);
                    Control targetControl = foundControls[index];
                    string controlType = JournalParser.GetMethodName(commands[1]);
                    string controlClass = WinformNamingHelper.GetControlClass(targetControl.GetType());
                    // A class-name mismatch is only logged. The control at that index is still
                    // returned, so playback goes on against it.
                    if (!controlType.Equals(controlClass))
                    {
                        JournalWriter.WriteFYI("Get a control with mismatched type:" + controlClass);
                    }
                    return targetControl;
                }
                else
                {
                    return form;
                }
            }
            catch (Exception ex)
            {
                JournalWriter.WriteFatalError(ex.ToString());
            }

            return null;
        }
    }
}
