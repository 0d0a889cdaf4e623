// Stand-in for the host's API: the server of the host's service that edits the ranges of applicability of a steel connection's type.
using Autodesk.Revit.DB.ExternalService;

namespace Autodesk.Revit.DB.Structure
{
    public interface IModifyConnectionRangesServer : IExternalServer
    {
        /// <summary>Called when the user edits the connection's ranges; true when the server handled it.</summary>
        bool ModifyConnectionRanges(ModifyConnectionRangesServiceData data);
    }
}
