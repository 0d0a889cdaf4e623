/*
 * Base view model for dialogs, holding a title, a message and a typed result.
 * CloseDialogWithResult stores the result before setting the window's DialogResult, because on a
 * modal WPF window that setting ends ShowDialog and the caller then reads the stored value. A null
 * dialog still records the result but closes nothing.
 */
namespace EnvironmentSwitcher.Dialog
{
    public abstract class DialogViewModelBase<T>
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public T DialogResult { get; set; }

        public DialogViewModelBase() : this(string.Empty, string.Empty) { }

        public DialogViewModelBase(string title) : this(title, string.Empty) { }

        public DialogViewModelBase(string title, string message)
        {
            Title = title;
            Message = message;
        }

        public void CloseDialogWithResult(IDialogWindow dialog, T result)
        {
            DialogResult = result;

            if (dialog != null)
            {
                dialog.DialogResult = true;
            }
        }
    }
}
