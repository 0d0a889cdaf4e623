// Stand-in for the host's API: what the energy analysis model is built from.
namespace Autodesk.Revit.DB.Analysis
{
    public enum EnergyModelType
    {
        SpacesAndZones,
        BuildingElement,
    }
}
