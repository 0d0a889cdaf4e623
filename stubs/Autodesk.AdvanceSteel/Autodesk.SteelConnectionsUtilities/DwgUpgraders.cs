// Stand-in for the steel modelling library: Autodesk.SteelConnectionsUtilities.DwgUpgraders, with the members its callers use.
namespace Autodesk.SteelConnectionsUtilities
{
    public partial class DwgUpgraders
    {
        public static dynamic UpgradeGraphicsCache_HoleBodiesTags { get; set; }
        public static dynamic UpgradeStructuralConnectionType_SaveParams { get; set; }
        public static dynamic UpgradeGraphicsCache_PlateAddCenterlines { get; set; }
        public static dynamic UpgradeASObjectsMaterials_CorrectUnlinkedRvtASMaterials { get; set; }
        public static dynamic UpgradeStructuralConnectionsWithUserDefinedPoints { get; set; }
    }
}
