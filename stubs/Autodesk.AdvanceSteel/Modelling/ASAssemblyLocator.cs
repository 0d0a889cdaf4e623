// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.ASAssemblyLocator, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class ASAssemblyLocator
    {
        public static void AddSearchPaths(string p0) { }
    }
}
