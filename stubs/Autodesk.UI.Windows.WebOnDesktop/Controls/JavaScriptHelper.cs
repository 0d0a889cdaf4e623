// Stand-in for the maker's embedded web browser control: calls a page's function that the page handed to the host.
namespace Autodesk.UI.Windows.WebOnDesktop.Controls
{
    public static class JavaScriptHelper
    {
        /// <summary>Runs the callback with the arguments; a missing or disposed callback is skipped.</summary>
        public static void InvokeJavaScriptCallback(IJavaScriptCallback callback, params object[] args)
        {
            if (callback != null && callback.CanExecute)
                callback.ExecuteAsync(args);
        }
    }
}
