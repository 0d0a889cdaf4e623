// Stand-in for the maker's WPF design-system library: a command that runs a delegate.
using System.Windows.Input;

namespace Autodesk.Weave.Wpf.Commands
{
    public interface IRelayCommand : ICommand
    {
    }
}
