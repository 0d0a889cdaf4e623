// Stand-in for the steel modelling libraries: the namespace Autodesk.AdvanceSteelJointDesignUtils.JointGeneration.UserDefinedJoint, which its callers import for nothing they use.
namespace Autodesk.AdvanceSteelJointDesignUtils.JointGeneration.UserDefinedJoint
{
    internal static class NamespaceMarker { }
}
