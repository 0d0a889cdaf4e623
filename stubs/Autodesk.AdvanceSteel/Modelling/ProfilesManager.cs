// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.ProfilesManager, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class ProfilesManager
    {
        public static void RegisterDynamic(global::Autodesk.AdvanceSteel.Modelling.ProfileType p0) { }
    }
}
