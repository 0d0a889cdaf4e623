/*
 * Holds two fixed exception message strings as compile-time constants for model operations.
 */
namespace Autodesk.Revit.CloudWorksharing.ModelOperations.Exceptions
{
  public static class ExceptionConstants
  {
    public const string BundleMissingException = "Model missing bundle from S3";
    public const string LowDiskSpaceException = "Low disk space";
  }
}
