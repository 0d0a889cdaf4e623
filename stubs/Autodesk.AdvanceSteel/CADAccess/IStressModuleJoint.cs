// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.CADAccess.IStressModuleJoint, with the members its callers use.
namespace Autodesk.AdvanceSteel.CADAccess
{
    public interface IStressModuleJoint
    {
    }
}
