namespace Autodesk.SteelConnectionsDB.UI
{
    internal class RedrawRvtElements
    {
        public dynamic AffectedRvtElementIds { get; set; }
        public void Execute(bool p0) { }
    }
}
