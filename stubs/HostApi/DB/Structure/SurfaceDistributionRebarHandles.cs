// Stand-in for the host's API: the handles of a free-form set distributed on surfaces.
namespace Autodesk.Revit.DB.Structure
{
    public enum SurfaceDistributionRebarHandles
    {
        HostSurface = 0,
        StartSurface = 1,
        EndSurface = 2,
    }
}
