// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.ASServicesMgd, with the members its callers use.
namespace Autodesk.AdvanceSteel
{
    public partial class ASServicesMgd
    {
        public static void InitializeManagedComponents() { }
    }
}
