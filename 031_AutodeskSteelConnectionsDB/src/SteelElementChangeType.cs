/*
 * Lists the kinds of steel element change, from deletion and transforms to joint creation, design,
 * presizing and verification.
 */
namespace Autodesk.SteelConnectionsDB
{
    internal enum SteelElementChangeType
    {
        kDelete,
        kUpdateBeam,
        kPropChanged,
        kTransformBy,
        kSetUserPointPosition,
        kCreateJoint,
        kJointChanged,
        kJointDesignChanged,
        BatchCopy,
        kPresizeJoint,
        kVerifyJoint,
    }
}
