namespace Autodesk.SteelConnectionsDB
{
    internal class SteelConnectionHandler
    {
        public dynamic Connection { get; set; }
        public void MakeRequest(object p0, object p1) { }
    }
}
