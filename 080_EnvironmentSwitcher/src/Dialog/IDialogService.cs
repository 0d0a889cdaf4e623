/*
 * Abstraction over showing a dialog and returning its typed result.
 */
namespace EnvironmentSwitcher.Dialog
{
    public interface IDialogService
    {
        T ShowDialog<T>(DialogViewModelBase<T> viewModel, DialogType dialogType);
    }
}
