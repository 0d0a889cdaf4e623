// Stand-in for the steel connections utilities: upgrades of the attached steel models of older projects. The steel model here keeps no graphics cache, materials table or stored connection types of an older format, so there is nothing for them to change.
using Autodesk.Revit.DB;

namespace Autodesk.SteelConnectionsUtilities
{
    public static class DwgUpgraders
    {
        public static void UpgradeGraphicsCache_HoleBodiesTags(Document document) { }
        public static void UpgradeStructuralConnectionType_SaveParams(Document document) { }
        public static void UpgradeGraphicsCache_PlateAddCenterlines(Document document) { }
        public static void UpgradeASObjectsMaterials_CorrectUnlinkedRvtASMaterials(Document document) { }
        public static void UpgradeStructuralConnectionsWithUserDefinedPoints(Document document) { }
    }
}
