/*
 * Internal enum naming the bar handles, from host surface and distribution paths through
 * orientation to bar ends.
 */
namespace FreeFormRebar
{
  internal enum barHandleTransversal
  {
    HostSurface = 0,
    DistributionPath1 = 1,
    DistributionPath2 = 2,
    StartDistribPath = 3,
    EndDistribPath = 4,
    SetOrientation = 5,
    StartOfBar = 6,
    EndOfBar = 7,
  }
}
