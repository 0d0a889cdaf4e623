// Stand-in for the cloud model service client: asks which users hold permissions in a model.
namespace Autodesk.C4R.Model.Client.DataContracts
{
    public class GetUsersWithPermissionsRequest : ModelRequest
    {
    }
}
