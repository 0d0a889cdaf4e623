/*
 * Shared definitions for progress and error reporting from a host process to a broker, plus a
 * choice among three direct-shape creation modes.
 */
namespace ATFRevitGrpcInterface
{
    public enum DirectShapeCreationMode
    {
        OneElement,
        TopLevelComponents,
        AllParts
    }

    public interface IRceHostToBroker
    {
        void ReportProgress(string message, ProgressStyle progressStyle);
        void ReportError(string message, ProgressStyle progressStyle);
    }

    public enum ProgressStyle
    {
        Quiet,
        UTF8,
        Base64
    }
}
