// Stand-in for the host's API: the server of the host's service that edits a steel connection's parameters.
using Autodesk.Revit.DB.ExternalService;

namespace Autodesk.Revit.DB.Structure
{
    public interface IModifyConnectionParametersServer : IExternalServer
    {
        /// <summary>Called when the user edits the connection's parameters; true when the server handled it.</summary>
        bool ModifyConnectionParameters(ModifyConnectionParametersServiceData data);
    }
}
