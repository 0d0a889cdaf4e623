// Stand-in for the host's API: a space type of loads; its schedules are its parameters.
namespace Autodesk.Revit.DB.Mechanical
{
    public class HVACLoadType : Element
    {
        public HVACLoadType(Document document) : base(document)
        {
        }
    }
}
