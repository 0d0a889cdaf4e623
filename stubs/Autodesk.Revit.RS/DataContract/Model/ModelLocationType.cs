// Stand-in for the cloud model server's client-server library: where a model lives.
namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    public enum ModelLocationType
    {
        InProject,
        CloudModel,
    }
}
