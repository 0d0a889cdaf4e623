using System;
using System.Windows.Input;

namespace UserInterfaceUtility.MVVM
{
    /// <summary>
    /// A command that relays its parameter, typed, to a delegate; it can always execute.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> m_execute;

        public RelayCommand(Action<T> execute)
        {
            m_execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            m_execute((T)parameter);
        }
    }
}
