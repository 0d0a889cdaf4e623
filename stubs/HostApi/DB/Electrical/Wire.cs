// Stand-in for the host's API: an electrical wire, drawn in a view; its cable size and type are kept in its parameters
// "CableSize" and "CableType" (element ids).
namespace Autodesk.Revit.DB.Electrical
{
    public class Wire : Element
    {
        public Wire(Document document) : base(document) { }
    }
}
