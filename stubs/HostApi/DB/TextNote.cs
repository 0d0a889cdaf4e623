// Stand-in for the host's API: a text note; its box's top-left corner is its location point, and its parameters
// Width and Height give the box's size along the note's own X and Y directions.
namespace Autodesk.Revit.DB
{
    public class TextNote : Element
    {
        public TextNote(Document document) : base(document)
        {
            Location = new LocationPoint(XYZ.Zero);
        }

        public XYZ Coord => ((LocationPoint)Location).Point;
        public double Width => LookupParameter(nameof(Width))?.AsDouble() ?? 0.0;
        public double Height => LookupParameter(nameof(Height))?.AsDouble() ?? 0.0;
        public string Text => LookupParameter(nameof(Text))?.AsString() ?? string.Empty;
    }
}
