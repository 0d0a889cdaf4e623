// Stand-in for the cloud model server's client-server library: the format of a model's permission data.
namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    public enum PermissionsFormatVersion
    {
        PermissionsFormat2016 = 2016,
    }
}
