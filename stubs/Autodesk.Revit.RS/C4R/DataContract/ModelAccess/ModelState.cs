// Stand-in for the cloud model server's client-server library: the state of a model as against a client's version of it.
namespace Autodesk.C4R.Model.Common.ClientServer.DataContract.ModelAccess
{
    public enum ModelState
    {
        UpToDate = 0,
        OutOfDate = 1,
        VersionArchived = 2,
    }
}
