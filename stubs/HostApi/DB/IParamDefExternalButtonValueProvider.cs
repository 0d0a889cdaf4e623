// Stand-in for the host's API: supplies the text of an external-button parameter that an add-in owns.
namespace Autodesk.Revit.DB
{
    public interface IParamDefExternalButtonValueProvider
    {
        string GetStringRepresentation(Document doc, ElementId elemId, ElementId paramId);
        string GetParameterName(Document doc, ElementId paramID);
        UpdaterId GetProviderId();
        string GetProviderName();
        bool ShouldBeListed(Document doc);
    }
}
