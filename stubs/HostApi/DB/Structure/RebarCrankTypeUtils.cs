// Stand-in for the host's API: the bar type whose crank dimensions the user is about to edit (the host sets it before its crank command).
namespace Autodesk.Revit.DB.Structure
{
    public static class RebarCrankTypeUtils
    {
        private static ElementId s_editedBarTypeId = ElementId.InvalidElementId;

        public static ElementId GetEditedBarTypeId() => s_editedBarTypeId;

        public static void SetEditedBarTypeId(ElementId barTypeId) => s_editedBarTypeId = barTypeId;
    }
}
