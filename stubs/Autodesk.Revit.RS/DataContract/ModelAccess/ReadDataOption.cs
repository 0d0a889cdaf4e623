// Stand-in for the cloud model server's client-server library: how a read of a model's data is made.
namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess
{
    public enum ReadDataOption
    {
        None = 0,
        Default = 0,
        LatestRevisions = 0,
        LatestRevisionsVerbose = 1,
        FullRevisions = 2,
        FullRevisionsVerbose = 3,
        ForceReadWithoutUpdates = 4,
    }
}
