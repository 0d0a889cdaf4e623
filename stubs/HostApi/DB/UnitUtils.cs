// Stand-in for the host's API: converts values between a unit and the internal units (feet).
namespace Autodesk.Revit.DB
{
    public static class UnitUtils
    {
        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => value / UnitTypeId.Table[unitTypeId].PerInternalUnit;

        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => value * UnitTypeId.Table[unitTypeId].PerInternalUnit;
    }
}
