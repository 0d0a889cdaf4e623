// Stand-in for the host's API: GraphicalDataSerializer, with the members the steel add-ins use.
namespace Autodesk.Revit.DB.Steel
{
    public class GraphicalDataSerializer
    {
        public byte[] Save(object p0) { return new byte[0]; }
    }
}
