// Stand-in for the host's API: the bar type whose splice lengths the user is about to edit (the host sets it before its splice lengths command).
namespace Autodesk.Revit.DB.Structure
{
    public static class RebarSpliceTypeUtils
    {
        private static ElementId s_editedBarTypeId = ElementId.InvalidElementId;

        public static ElementId GetEditedBarTypeId() => s_editedBarTypeId;

        public static void SetEditedBarTypeId(ElementId barTypeId) => s_editedBarTypeId = barTypeId;
    }
}
