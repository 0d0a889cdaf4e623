using System.Windows.Input;

namespace Autodesk.Revit.Addin.MacroManagerUI.ViewModel;

/// <summary>
/// A command that runs an action; it can always execute.
/// </summary>
public class CommandHandler : ICommand
{
    private readonly Action _action;

    public CommandHandler(Action action)
    {
        _action = action;
    }

    public event EventHandler CanExecuteChanged { add { } remove { } }

    public bool CanExecute(object parameter) => true;

    public void Execute(object parameter) => _action();
}
