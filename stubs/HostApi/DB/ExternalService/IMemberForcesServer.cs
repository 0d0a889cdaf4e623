// Stand-in for the host's API: the server of the host's member forces service, which shows and edits the forces of analytical members.
namespace Autodesk.Revit.DB.ExternalService
{
    public interface IMemberForcesServer : IExternalServer
    {
        /// <summary>Called when the user edits the member forces of the selected members; false when the server can't handle them.</summary>
        bool MemberForcesUpdate(MemberForcesServiceData data);
    }
}
