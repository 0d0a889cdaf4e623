using System.Windows.Input;

namespace Autodesk.Revit.Addin.MacroManagerUI.ViewModel;

/// <summary>
/// A command that runs an action on its parameter; a parameter of another type is passed as the default.
/// </summary>
public class CommandHandler<T> : ICommand
{
    private readonly Action<T> _action;

    public CommandHandler(Action<T> action)
    {
        _action = action;
    }

    public event EventHandler CanExecuteChanged { add { } remove { } }

    public bool CanExecute(object parameter) => true;

    public void Execute(object parameter) => _action(parameter is T value ? value : default);
}
