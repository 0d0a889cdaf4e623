namespace Autodesk.SteelConnectionsDB
{
    internal class SCB
    {
        public static dynamic LINE { get; set; }
        public static string FILE { get; set; }
    }
}
