// Stand-in for the cloud model server's client-server library: what a write does to a data part.
namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    public enum ModelDataResourceWriteAction
    {
        Add,
        Update,
        Delete,
        Obsolete,
        Upload,
    }
}
