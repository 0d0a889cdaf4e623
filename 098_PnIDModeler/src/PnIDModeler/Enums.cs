/*
 * Defines text comparison modes and error codes with fixed numeric values.
 */
namespace PnIDModeler
{
    public enum CompareType
    {
        Equals = 0x0,
        Contains = 0x1,
        StartsWith = 0x2
    }
    public enum ErrorCode
    {
        ProjectNotFound = 404,
        NotAuthorizedProject = 107,
        InternalServerError = 500
    }
}
