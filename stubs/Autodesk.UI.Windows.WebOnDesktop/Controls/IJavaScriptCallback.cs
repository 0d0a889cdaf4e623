// Stand-in for the maker's embedded web browser control: a function of the page handed to the host, to be called back later.
using System;
using System.Threading.Tasks;

namespace Autodesk.UI.Windows.WebOnDesktop.Controls
{
    public interface IJavaScriptCallback : IDisposable
    {
        bool CanExecute { get; }

        Task<object> ExecuteAsync(params object[] args);
    }
}
