// Stand-in for the host's API: a family type (a section size, a column type...).
namespace Autodesk.Revit.DB
{
    public class FamilySymbol : Element
    {
        public FamilySymbol(Document document) : base(document) { }
    }
}
