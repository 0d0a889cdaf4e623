// Stand-in for the cloud model server's client-server library: the kind of a cloud model: shared by a team, or of a single user.
namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    public enum ModelProperties
    {
        None,
        Normal,
        SingleUser,
    }
}
