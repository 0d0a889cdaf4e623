// Stand-in for the maker's plant cloud client libraries: the plant services' own code for a refused call.
namespace Autodesk.Plant.Common.Exceptions
{
    public enum PlantErrorCode
    {
        Unknown,
        NotEntitled
    }
}
