/*
 * Data of a planar object; it adds nothing to ObjectData.
 */
namespace Autodesk.SteelConnectionsDB.FamilyProfile
{
    internal class PlanarObjectData : ObjectData
    {
    }
}
