// Stand-in for the host's API: what an electrical circuit carries.
namespace Autodesk.Revit.DB.Electrical
{
    public enum CircuitType { Circuit, Power }
}
