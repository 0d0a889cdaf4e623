// Stand-in for the host's API: a level (a named elevation, kept in its parameter "Elevation").
namespace Autodesk.Revit.DB
{
    public class Level : Element
    {
        public Level(Document document) : base(document)
        {
        }

        public double Elevation => LookupParameter("Elevation")?.AsDouble() ?? 0;
    }
}
