// Stand-in for the coordination-model change library: what the library tells the add-in's user interface when a
// document's associations store changed (by the store's project id).
namespace Autodesk.LightboxDB
{
    public interface IUIProxyAssociations
    {
        void LighboxReposUpdated(string lbProjectId);
    }
}
