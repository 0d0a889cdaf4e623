// Stand-in for the maker's WPF design-system library: a command that runs a delegate with its parameter (always enabled).
using System;

namespace Autodesk.Weave.Wpf.Commands
{
    public class RelayCommand<T> : IRelayCommand
    {
        private readonly Action<T> m_execute;

        public RelayCommand(Action<T> execute)
        {
            m_execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => m_execute(parameter is T value ? value : default(T));
    }
}
