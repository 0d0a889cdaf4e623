// Stand-in for the steel modelling library: reports a running command's status; its callers only name it.
namespace Autodesk.AdvanceSteel.UIAccess
{
    public class StatusCallback
    {
    }
}
