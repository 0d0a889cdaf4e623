/*
 * Lists the possible outcomes of a face projection, with Failed last.
 */
namespace FreeFormRebar
{
  public enum AltenFaceProjectionStatus
  {
    OnFace = 0,
    OnSurface = 1,
    OnEdgeExtent = 2,
    Failed = 3,
  }
}
