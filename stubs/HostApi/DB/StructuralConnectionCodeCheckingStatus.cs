// Stand-in for the host's API: StructuralConnectionCodeCheckingStatus, with the members the steel add-ins use.
namespace Autodesk.Revit.DB
{
    public class StructuralConnectionCodeCheckingStatus
    {
        public static dynamic NotCalculated { get; set; }
        public static dynamic Failed { get; set; }
        public static dynamic Succeeded { get; set; }
        public static object Uninitialized { get; set; }
        public static dynamic Failure { get; set; }
        public static dynamic Success { get; set; }
    }
}
