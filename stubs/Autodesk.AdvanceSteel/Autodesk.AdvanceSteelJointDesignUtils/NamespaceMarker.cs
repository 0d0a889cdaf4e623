// Stand-in for the steel modelling libraries: the namespace Autodesk.AdvanceSteelJointDesignUtils, which its callers import for nothing they use.
namespace Autodesk.AdvanceSteelJointDesignUtils
{
    internal static class NamespaceMarker { }
}
