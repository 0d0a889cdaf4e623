// Stand-in for the host's API: the type of toposolids.
namespace Autodesk.Revit.DB
{
    public class ToposolidType : ElementType
    {
        public ToposolidType(Document document) : base(document)
        {
        }

        public string FamilyName => "Toposolid";
    }
}
