// Stand-in for the maker's embedded web browser control: the settings a control is built with.
namespace Autodesk.UI.Windows.WebOnDesktop.Controls
{
    public class WebBrowserControlSettings
    {
        /// <summary>Whether host objects are reached as the older browser engine reached them.</summary>
        public bool CefSharpCompatibleObjectHosting { get; set; } = true;
    }
}
