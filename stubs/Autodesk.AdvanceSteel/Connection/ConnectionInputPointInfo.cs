// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Connection.ConnectionInputPointInfo, with the members its callers use.
namespace Autodesk.AdvanceSteel.Connection
{
    public partial class ConnectionInputPointInfo
    {
        public ConnectionInputPointInfo() { }
        public ConnectionInputPointInfo(object p0, object p1, object p2) { }
    }
}
