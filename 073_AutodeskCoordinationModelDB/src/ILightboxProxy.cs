using Autodesk.Revit.DB;

namespace Autodesk.CoordinationModelDB
{
    /// <summary>
    /// The change library's side of the coordination model links: the link server tells it when a link's data is
    /// reloaded (another version of the model), so the changes of the associated elements can be worked out.
    /// </summary>
    public interface ILightboxProxy
    {
        void ExternalDataReloaded(Document doc, ElementId handleTypeId, ExternalDataType curData, ExternalDataType newData);
    }
}
