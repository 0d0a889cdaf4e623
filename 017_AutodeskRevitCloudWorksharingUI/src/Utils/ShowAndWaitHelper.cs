using System;
using System.Windows;
using System.Windows.Threading;

namespace Autodesk.Revit.CloudWorksharing.UI.Utils
{
    /// <summary>
    /// Shows a window modeless and waits in a nested dispatcher loop until it closes, so the caller's
    /// thread keeps pumping messages while the window is up.
    /// </summary>
    internal class ShowAndWaitHelper
    {
        private readonly Window _window;
        private DispatcherFrame _frame;

        public ShowAndWaitHelper(Window window)
        {
            _window = window ?? throw new ArgumentNullException(nameof(window));
        }

        public void ShowAndWait()
        {
            if (_frame != null)
            {
                throw new InvalidOperationException("The window is already shown and waited for.");
            }
            _window.Closed += OnWindowClosed;
            _window.Show();
            _frame = new DispatcherFrame();
            Dispatcher.PushFrame(_frame);
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            _window.Closed -= OnWindowClosed;
            _frame.Continue = false;
            _frame = null;
        }
    }
}
