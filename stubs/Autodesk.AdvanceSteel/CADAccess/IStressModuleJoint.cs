// Stand-in for the steel modelling library: a joint as the joint design modules read it.
namespace Autodesk.AdvanceSteel.CADAccess
{
    public interface IStressModuleJoint
    {
    }
}
