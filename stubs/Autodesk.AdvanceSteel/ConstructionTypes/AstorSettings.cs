// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.ConstructionTypes.AstorSettings, with the members its callers use.
namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    public partial class AstorSettings
    {
        public static dynamic Instance { get; set; }
    }
}
