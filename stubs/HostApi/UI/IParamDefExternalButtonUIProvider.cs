// Stand-in for the host's API: what an add-in does when the user clicks the button of its external-button parameter.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public interface IParamDefExternalButtonUIProvider
    {
        bool OnClickedButton(Document doc, ElementId elemId, ElementId paramId);
        UpdaterId GetProviderId();
        string GetProviderName();
    }
}
