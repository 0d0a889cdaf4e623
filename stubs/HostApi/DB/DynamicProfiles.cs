// Stand-in for the host's API: the profile definitions of structural members (framing and columns along a curve).
namespace Autodesk.Revit.DB
{
    public static class DynamicProfiles
    {
        /// <summary>The member's profile definition; none for an element that is no structural member along a curve.</summary>
        public static StructuralElementDefinitionData GetStructuralElementDefinitionData(Document document, ElementId id)
        {
            var element = document.GetElement(id);
            var category = element?.Category?.BuiltInCategory;
            bool member = category == BuiltInCategory.OST_StructuralFraming || category == BuiltInCategory.OST_StructuralColumns;
            return member && element.Location is LocationCurve ? new StructuralElementDefinitionData() : null;
        }
    }
}
