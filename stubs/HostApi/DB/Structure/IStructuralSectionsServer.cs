// Stand-in for the host's API: the server of the host's structural sections service, which lets the user pick the section shape of families.
using Autodesk.Revit.DB.ExternalService;

namespace Autodesk.Revit.DB.Structure
{
    public interface IStructuralSectionsServer : IExternalServer
    {
        /// <summary>Called when the user edits the section shape of the families; true when the server handled it.</summary>
        bool StructuralSectionsUpdate(StructuralSectionsServiceData data);
    }
}
