// Stand-in for the host's API: the server of the host's service that edits the holes a steel bolt pattern makes in its parts.
using Autodesk.Revit.DB.ExternalService;

namespace Autodesk.Revit.DB.Structure
{
    public interface IHoleDefinitionServer : IExternalServer
    {
        /// <summary>Called when the user edits the bolt pattern's holes; true when the server handled it.</summary>
        bool EditHoleDefinition(HoleDefinitionServiceData data);
    }
}
