// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.ASSettings.ASSettingsHandler, with the members its callers use.
namespace Autodesk.AdvanceSteel.ASSettings
{
    public partial class ASSettingsHandler
    {
        public static dynamic Instance { get; set; }
    }
}
