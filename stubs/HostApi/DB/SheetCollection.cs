// Stand-in for the host's API: a collection that sheets belong to (a sheet's parameter SheetCollectionId names it).
namespace Autodesk.Revit.DB
{
    public class SheetCollection : Element
    {
        public SheetCollection(Document document) : base(document)
        {
        }
    }
}
