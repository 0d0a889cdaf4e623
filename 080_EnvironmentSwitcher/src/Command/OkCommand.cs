/*
 * Wraps a callback as an always-enabled command that hands its parameter to the callback as an
 * IDialogWindow.
 */
using System;
using System.Windows.Input;
using EnvironmentSwitcher.Dialog;

namespace EnvironmentSwitcher.Command
{
    public class OkCommand: ICommand
    {
        private readonly Action<IDialogWindow> ok;

        public OkCommand(Action<IDialogWindow> ok)
        {
            this.ok = ok;
        }
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // A parameter that is not an IDialogWindow arrives as null rather than throwing.
            ok.Invoke(parameter as IDialogWindow);
        }
    }
}
