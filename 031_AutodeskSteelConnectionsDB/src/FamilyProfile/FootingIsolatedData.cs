/*
 * Isolated footing data; it adds no members to ObjectData.
 */
namespace Autodesk.SteelConnectionsDB.FamilyProfile
{
    internal class FootingIsolatedData : ObjectData
    {
    }
}
