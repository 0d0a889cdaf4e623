// Stand-in for the maker's embedded web browser control: a page's function kept as a delegate; no page runs here, so the
// function is what the caller handed in (a test's delegate), and a disposed callback can't run.
using System;
using System.Threading.Tasks;

namespace Autodesk.UI.Windows.WebOnDesktop.Controls
{
    internal class JavaScriptCallback : IJavaScriptCallback
    {
        private Func<object[], object> m_function;

        public JavaScriptCallback(object function)
        {
            m_function = function as Func<object[], object>;
        }

        public bool CanExecute => m_function != null;

        public Task<object> ExecuteAsync(params object[] args) =>
            CanExecute ? Task.FromResult(m_function(args)) : throw new InvalidOperationException("The callback can't run.");

        public void Dispose() => m_function = null;
    }
}
