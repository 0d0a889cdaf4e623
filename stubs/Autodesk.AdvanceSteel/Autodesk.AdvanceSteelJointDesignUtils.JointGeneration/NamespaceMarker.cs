// Stand-in for the steel modelling libraries: the namespace Autodesk.AdvanceSteelJointDesignUtils.JointGeneration, which its callers import for nothing they use.
namespace Autodesk.AdvanceSteelJointDesignUtils.JointGeneration
{
    internal static class NamespaceMarker { }
}
