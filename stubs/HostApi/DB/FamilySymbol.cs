// Stand-in for the host's API: a family type (a section size, a column type...); its family's id is kept in its parameter "Family".
namespace Autodesk.Revit.DB
{
    public class FamilySymbol : Element
    {
        public FamilySymbol(Document document) : base(document) { }

        public Family Family
        {
            get => ParameterStore.TryGetValue(nameof(Family), out var id) && long.TryParse(id?.ToString(), out var value) ? Document.GetElement(new ElementId(value)) as Family : null;
            set => ParameterStore[nameof(Family)] = value?.Id.ToString();
        }

        /// <summary>Whether the type may be given a structural section: a framing or column type.</summary>
        public bool CanHaveStructuralSection() =>
            Category?.BuiltInCategory == BuiltInCategory.OST_StructuralFraming || Category?.BuiltInCategory == BuiltInCategory.OST_StructuralColumns;
    }
}
