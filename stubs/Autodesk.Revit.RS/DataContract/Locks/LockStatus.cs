// Stand-in for the cloud model server's client-server library: whether a lock on a model was had.
namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Locks
{
    public enum LockStatus
    {
        Unlocked,
        Locked,
    }
}
