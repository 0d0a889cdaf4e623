// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.CADAccess.SolidManager, with the members its callers use.
namespace Autodesk.AdvanceSteel.CADAccess
{
    public partial class SolidManager
    {
    }
}
