// Stand-in for the steel modelling libraries: the namespace Autodesk.AdvanceSteel.Utility.JointDesignUtils, which its callers import for nothing they use.
namespace Autodesk.AdvanceSteel.Utility.JointDesignUtils
{
    internal static class NamespaceMarker { }
}
