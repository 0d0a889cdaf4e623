// Stand-in for the cloud model server's client-server library: the product release that made a model.
namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    public enum ProductReleaseVersion
    {
        Release2018 = 2018,
    }
}
