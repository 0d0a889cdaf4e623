namespace Autodesk.SteelConnectionsDB
{
    internal class SteelADPAnalytics
    {
        public static dynamic Instance { get; set; }
    }
}
