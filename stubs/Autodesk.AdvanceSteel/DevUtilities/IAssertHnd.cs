// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.DevUtilities.IAssertHnd, with the members its callers use.
namespace Autodesk.AdvanceSteel.DevUtilities
{
    public interface IAssertHnd
    {
    }
}
