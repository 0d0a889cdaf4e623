// Stand-in for the host's API: the built-in kinds of load case.
namespace Autodesk.Revit.DB.Structure
{
    public enum LoadCaseCategory
    {
        Defined,
        Seismic,
        Temperature,
        Dead,
        Live,
        Wind,
        Snow,
    }
}
