namespace Autodesk.SteelConnectionsDB
{
    internal class Audit
    {
        public static dynamic Timers { get; set; }
    }
}
