namespace Autodesk.SteelConnectionsDB
{
    internal class RequestId
    {
        public static dynamic UpdateCodeCheckParameters { get; set; }
    }
}
