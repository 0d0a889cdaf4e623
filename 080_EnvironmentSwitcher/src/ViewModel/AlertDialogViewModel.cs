/*
 * View model for an alert dialog with a single OK action that closes it with the Undefined result.
 * The parameterless constructor leaves OKCommand null.
 */
using EnvironmentSwitcher.Command;
using EnvironmentSwitcher.Dialog;

namespace EnvironmentSwitcher.ViewModel
{
    public class AlertDialogViewModel : DialogViewModelBase<DialogResults>
    {
        public System.Windows.Input.ICommand OKCommand { get; set; }

        public AlertDialogViewModel()
        {
        }

        public AlertDialogViewModel(string title, string message)
            : base(title, message)
        {
            OKCommand = new OkCommand(Ok);
        }

        public void Ok(IDialogWindow window)
        {
            CloseDialogWithResult(window, DialogResults.Undefined);
        }
    }
}
