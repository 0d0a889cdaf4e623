// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.UIAccess.StatusCallback, with the members its callers use.
namespace Autodesk.AdvanceSteel.UIAccess
{
    public partial class StatusCallback
    {
    }
}
