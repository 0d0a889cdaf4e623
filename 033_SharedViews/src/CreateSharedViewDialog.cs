/*
 * Child window, parented to the Revit main window, that asks for a shared view name. Every text
 * change re-runs validation and shows or hides the error line. Share, or the Enter key, raises
 * onOKEvent and closes only when validation returns an empty string. Callers read the name through
 * GetInputName, which trims it the same way validation does. The file also holds a converter that
 * collapses an element when its string is null or empty.
 */
#region Namespaces
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Autodesk.UI.Windows;
using Autodesk.Revit.UI;
using System.Windows.Controls;
#endregion // Namespaces

namespace SharedViews
{
    public partial class CreateSharedViewDialog : ChildWindow
    {
        /// <summary>
        /// Compared against the trimmed name, so surrounding spaces do not count toward the limit.
        /// </summary>
        private const int MAX_NAME_LENGTH = 255;

        /// <summary>
        /// onOKEvent is raised before Close, so a handler can still read GetInputName while the
        /// window is open.
        /// </summary>
        public delegate void onOK();
        public event onOK onOKEvent;

        public CreateSharedViewDialog(UIApplication app)
        {
            SetParent(app.MainWindowHandle);
            InitializeComponent();
            // handledEventsToo is true, so the drag handler still runs when a child control has
            // already handled the mouse press.
            AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseLeftBarDown), true);
        }

        public string GetInputName()
        {
            return sharedViewName.Text.Trim();
        }

        /// <summary>
        /// Each character of the resource string is tested on its own with Contains. The first one
        /// found in the name returns true.
        /// </summary>
        private bool HasInvalidCharacters(string srcStr)
        {
            var illegaStr = Properties.Resources.IlegalNameCharacter;
            for (int i = 0; i < illegaStr.Length; i++)
            {
                var single = illegaStr[i];
                var target = single.ToString();
                if (srcStr.Contains(target))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks in a fixed order: empty or equal to the default hint text, then illegal
        /// characters, then length. The first failure wins, and an empty result means the name is
        /// valid. For example, a 300-character name with no illegal characters gets NameErrTooLong,
        /// while the same name with an illegal character gets the illegal-character message.
        /// </summary>
        private string GetErrorMessage()
        {
            var errStr = string.Empty;
            var srcStr = sharedViewName.Text.Trim();
            if (srcStr == "" || srcStr == Properties.Resources.DefaultHintStr)
            {
                errStr = Properties.Resources.NameErrEmpty;
            }
            else if (this.HasInvalidCharacters(srcStr))
            {
                errStr = Properties.Resources.NameErrIlegalCharacter + Properties.Resources.IlegalNameCharacter + ".";
            }
            else if (srcStr.Length > MAX_NAME_LENGTH)
            {
                errStr = Properties.Resources.NameErrTooLong;
            }
            return errStr;
        }

        private void UpdateErrorHint(string errStr)
        {
            // The error line is hidden, not collapsed, when there is no error.
            errLine.Visibility = errStr == string.Empty ? Visibility.Hidden : Visibility.Visible;
            errorHint.Text = errStr;
        }

        private void OnClickClose(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnClickShare(object sender, RoutedEventArgs e)
        {
            // An invalid name leaves the dialog open and raises nothing.
            if (this.GetErrorMessage() == string.Empty)
            {
                if (this.onOKEvent != null)
                {
                    onOKEvent();
                }
                Close();
            }
        }

        private void OnClickCancel(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void onTextChanged(object sender, RoutedEventArgs e)
        {
            this.UpdateErrorHint(this.GetErrorMessage());
        }

        private void OnHyperlinkClick(object sender, RoutedEventArgs e)
        {
            ContextualHelp help = new ContextualHelp(ContextualHelpType.ContextId, "HID_WHAT_IS_SHARED_VIEW");
            help.Launch();
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            // escape key
            if (e.Key == Key.Escape)
            {
                Close();
            }
            // enter key
            if (e.Key == Key.Return)
            {
                // OnClickShare ignores its arguments, so passing nulls is enough.
                OnClickShare(null, null);
            }
        }

        private void OnMouseLeftBarDown(object sender, MouseButtonEventArgs e)
        {
            // Dragging starts only when the press came from the title bar panel labelBar.
            if (sender as StackPanel == this.labelBar)
            {
                DragMove();
            }
        }
    }

    /// <summary>
    /// One-way converter: a null or empty string gives Collapsed and anything else gives Visible. A
    /// non-string value throws on the cast, and ConvertBack is not supported.
    /// </summary>
    public class TextToVisibilityConverter : IValueConverter
    {
        public object Convert(object value,
              Type targetType,
              object parameter,
              System.Globalization.CultureInfo culture)
        {
            var str = (string)value;
            return string.IsNullOrEmpty(str) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
        }

        public object ConvertBack(object value,
                   Type targetType,
                   object parameter,
                   System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
