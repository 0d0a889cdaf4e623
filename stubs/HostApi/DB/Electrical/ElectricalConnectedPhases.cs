// Stand-in for the host's API: the phases of a power-distributable node that a downstream node is connected to.
namespace Autodesk.Revit.DB.Electrical
{
    public enum ElectricalConnectedPhases
    {
        PhaseA,
        PhaseB,
        PhaseC,
        PhaseAB,
        PhaseBC,
        PhaseCA,
        PhaseABC,
    }
}
