using System;
using System.Windows.Input;

namespace Autodesk.Revit.WPFFramework
{
    /// <summary>
    /// A command whose sole purpose is to relay its functionality to other
    /// objects by invoking delegates.
    /// The default return value for the CanExecute method is 'true'
    /// </summary>
    public class DelegateCommand : ICommand
    {
        readonly Predicate<object> _canExecute;
        readonly Action<object> _execute;

        public event EventHandler CanExecuteChanged;
        
        /// <summary>
        /// Creates a new command that can always execute.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        public DelegateCommand(Action<object> execute) : this(execute, null)
        {
        }
        
        /// <summary>
        /// Creates a new command with conditional execution.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The execution status logic.</param>
        public DelegateCommand(Action<object> execute, Predicate<object> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Defines the method that determines whether the command can execute in its current state.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            // A null predicate, as passed by the single-argument constructor, leaves the command
            // always enabled.
            if (_canExecute == null) { return true; }
            return _canExecute(parameter);
        }

        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary> 
        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        /// <summary>
        /// Event to notify that status of command execution has changed.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            // Bound controls re-query CanExecute only when this event fires, so call this after
            // any state the predicate reads has changed. The null check covers the case with no
            // subscribers.
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }
    }
}
