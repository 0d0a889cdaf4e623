// Stand-in for the maker's embedded web browser control: the browser engines the control can be built on.
namespace Autodesk.UI.Windows.WebOnDesktop.Controls
{
    public enum BrowserImplementation
    {
        WebView,
        WebView2,
        Native,
        Cef,
        CefSharp,
        Awesomium,
    }
}
