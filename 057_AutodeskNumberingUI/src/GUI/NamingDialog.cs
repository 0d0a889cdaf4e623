/*
 * Shows a modal rename dialog parented to the main Revit window and returns the edited name
 * through NewName. The constructor prepares the list of names in use, seeds the text box with the
 * old name and binds the XAML to this object. Enter and Escape are sent through automation peers
 * to the same OK and Cancel handlers. OK checks the trimmed name against taken names, length and
 * NamingUtils.IsValidName, and shows a TaskDialog while keeping the window open when a check
 * fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.UI.Windows;
using NumberingUI.Properties;

namespace Autodesk.NumberingUI.GUI
{
    public partial class NamingDialog : ChildWindow
    {
        public string PreviousName { get; set; }
        public string WindowTitle { get; set; }
        private string _newName;
        public string NewName
        {
            // Trimmed on every read, so a name made only of spaces reaches validation as empty.
            get => _newName.Trim();
            set => _newName = value;
        }

        /// <summary>
        /// Stays Hidden unless the constructor is told a previous name exists.
        /// </summary>
        public Visibility ShowPreviousName { get; private set; } = Visibility.Hidden;

        private readonly IntPtr MainWindowHandle;
        
        private readonly List<string> TakenNames;

        public NamingDialog(IntPtr mainWindowHandle, string oldName, string title, bool withoutPrevious, List<string> takenNames)
        {
            if (!withoutPrevious)
            {
                ShowPreviousName = Visibility.Visible;
                // The caller's list itself is changed here, so keeping the current name does not
                // count as a duplicate.
                takenNames.Remove(oldName);
            }

            MainWindowHandle = mainWindowHandle;
            SetParent(mainWindowHandle);
            PreviousName = oldName;
            WindowTitle = title;
            TakenNames = takenNames;
            // Starts as the old name so the text box opens prefilled.
            NewName = new string(oldName.ToCharArray());
            InitializeComponent();
            // XAML bindings resolve against this object's properties.
            DataContext = this;
            okButton.Click += OkButton_Click;
            cancelButton.Click += CancelButton_Click;
        }

        private void NewNameTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            NewNameTextBox.Focus();
            // Puts the caret after the prefilled text so typing appends rather than replaces.
            NewNameTextBox.CaretIndex = NewNameTextBox.Text.Length; 
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // A TextBox binding normally updates on focus loss, so the text is pushed to
                // NewName by hand before OK reads it.
                NewNameTextBox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty)?.UpdateSource();
                Keyboard.ClearFocus();
                // A disabled OK button makes Enter do nothing.
                if (!okButton.IsEnabled) return;
                
                // Invoking through the automation peer raises Click as a real press would, so
                // OkButton_Click does the validation.
                ButtonAutomationPeer okBtnAutomationPeer = new ButtonAutomationPeer(okButton);
                if (okBtnAutomationPeer.GetPattern(PatternInterface.Invoke) is System.Windows.Automation.Provider.IInvokeProvider okBtnInvoker)
                {
                    okBtnInvoker.Invoke();
                    e.Handled = true;
                }
            }

            if (e.Key == Key.Escape)
            {
                ButtonAutomationPeer cancelBtnAutomationPeer = new ButtonAutomationPeer(cancelButton);
                if (cancelBtnAutomationPeer.GetPattern(PatternInterface.Invoke) is System.Windows.Automation.Provider.IInvokeProvider cancelBtnInvoker)
                {
                    cancelBtnInvoker.Invoke();
                }
            }
        }
        
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Comparison ignores case, so "Level 1" is rejected when "level 1" is taken; this
            // check runs before the empty check.
            if (TakenNames.Any(other => NewName.Equals(other, StringComparison.OrdinalIgnoreCase)))
            {
                TaskDialog td = new TaskDialog(Resource1.String_GenericError);
                td.TitleAutoPrefix = false;
                td.MainInstruction = Resource1.String_NamingDialogDuplicatedErrorMI;
                td.MainContent = Resource1.String_NamingDialogDuplicatedErrorMC;
                td.Show();
                return;
            }
            else if (NewName.Length == 0)
            {
                TaskDialog td = new TaskDialog(Resource1.String_GenericError);
                td.TitleAutoPrefix = false;
                td.MainInstruction = Resource1.String_NamingDialogLengthZeroErrorMI;
                td.MainContent = Resource1.String_NamingDialogLengthZeroErrorMC;
                td.Show();
                return;
            }
            else if (NewName.Length > 256)
            {
                TaskDialog td = new TaskDialog(Resource1.String_GenericError);
                td.TitleAutoPrefix = false;
                td.MainInstruction = Resource1.String_NamingDialogErrorLengthTooLongMI;
                td.MainContent = Resource1.String_NamingDialogErrorLengthTooLongMC;
                td.Show();
                return;
            }
            else if (!NamingUtils.IsValidName(NewName))
            {
                TaskDialog td = new TaskDialog(Resource1.String_GenericError);
                td.TitleAutoPrefix = false;
                td.MainInstruction = Resource1.String_NamingDialogInvalidCharactersInNameMI;
                td.MainContent = Resource1.String_NamingDialogInvalidCharactersInNameMC;
                td.Show();
                return;
            }
            else if (NewName.Equals(PreviousName))
            {
                Window.GetWindow(this).DialogResult = false;
            }
            else
            {
                Window.GetWindow(this).DialogResult = true;
            }

            // Reached only after a check has passed, because every failed check returns early and
            // leaves the dialog open.
            Window.GetWindow(this).Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).DialogResult = false;
            Window.GetWindow(this).Close();
        }
    }
}
