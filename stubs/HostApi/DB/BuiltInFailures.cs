// Stand-in for the host's API: BuiltInFailures, with the members the steel add-ins use.
namespace Autodesk.Revit.DB
{
    public class BuiltInFailures
    {
        public static dynamic SteelElementFailures { get; set; }
        public static dynamic StructuralCustomConnectionFailures { get; set; }
    }
}
