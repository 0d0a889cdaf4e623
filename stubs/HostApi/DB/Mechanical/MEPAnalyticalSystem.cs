// Stand-in for the host's API: an analytical air system or water loop that zone equipment is served by.
namespace Autodesk.Revit.DB.Mechanical
{
    public class MEPAnalyticalSystem : Element
    {
        public MEPAnalyticalSystem(Document document) : base(document)
        {
        }
    }
}
