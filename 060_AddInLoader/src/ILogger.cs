/*
 * Logging sink with separate calls for comments and errors.
 */
namespace AddInLoader
{
    public interface ILogger
    {
        void WriteComment(string message);
        void ReportError(string errorMessage);
    }   
}
