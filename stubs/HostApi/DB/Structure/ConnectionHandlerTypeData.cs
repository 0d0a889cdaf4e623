// Stand-in for the host's API: what a structural connection's type offers, here whether a code-check engine checks its design
// (the type's parameter "HasCodeCheckEngine").
namespace Autodesk.Revit.DB.Structure
{
    public class ConnectionHandlerTypeData
    {
        /// <summary>Stand-in plumbing: the data of a connection type.</summary>
        public ConnectionHandlerTypeData(bool hasCodeCheckEngine) { HasCodeCheckEngine = hasCodeCheckEngine; }

        public bool HasCodeCheckEngine { get; }
    }
}
