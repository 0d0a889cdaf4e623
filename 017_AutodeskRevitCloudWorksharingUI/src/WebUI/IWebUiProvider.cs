namespace Autodesk.Revit.CloudWorksharing.UI.WebUI
{
    /// <summary>
    /// This interface is used to enable WebUI to be loaded from external sources..
    /// </summary>
    public interface IWebUiProvider
    {
        /// <summary>
        /// This method is called when the WebUI is about to be loaded.
        /// These method could be used to download WebUI or simply create a path to local WebUI.
        /// </summary>
        bool TryGetWebUiResourcePath(WebUiResource resource, out string address);
    }
}
