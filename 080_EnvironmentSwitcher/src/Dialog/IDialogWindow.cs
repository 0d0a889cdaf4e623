/*
 * The window surface DialogService needs: a data context, modal showing and a result flag.
 */
namespace EnvironmentSwitcher.Dialog
{
    public interface IDialogWindow
    {
        bool? DialogResult { get; set; }
        
        object DataContext { get; set; }

        bool? ShowDialog();
    }
}
