/*
 * A source of a structural object's ObjectData, through one call.
 */
namespace Autodesk.SteelConnectionsDB.FamilyProfile
{
    internal interface IFamilyProfileDataProvider
    {
        ObjectData GetObjectData();
    }
}
