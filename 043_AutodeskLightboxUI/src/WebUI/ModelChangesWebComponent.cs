using Autodesk.Revit.WebUI;

namespace Autodesk.LightboxUI.WebUI
{
    /// <summary>
    /// The page of an outside model's changes to the associated elements, under the web UI's base address.
    /// </summary>
    public class ModelChangesWebComponent : WebUIComponentBase
    {
        public override string Name => "modelchanges";
    }
}
