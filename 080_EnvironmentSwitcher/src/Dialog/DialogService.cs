/*
 * Shows a modal dialog for a view model and returns the result that view model holds after the
 * window closes. Only the Alert type has a window; any other value throws ArgumentException before
 * anything is shown.
 */
namespace EnvironmentSwitcher.Dialog
{
    public class DialogService: IDialogService
    {
        public T ShowDialog<T>(DialogViewModelBase<T> viewModel, DialogType dialogType)
        {
            IDialogWindow win;

            if (DialogType.Alert == dialogType)
            {
                win = new Alert.AlertWindowView();
            }
            else
            {
                throw new System.ArgumentException("Dialog Window not defined");
            }

            win.DataContext = viewModel;
            win.ShowDialog();

            return viewModel.DialogResult;
        }
    }
}
