// Stand-in for the viewer core library: where a project's repositories are kept between sessions (the host document,
// for the add-ins); a unit of work reads them from it and writes them back when it commits.
namespace LightboxCore.Repository
{
    public interface IRepositoryStorage
    {
        /// <summary>The project's repositories as last written; null when none were.</summary>
        string Read(string projectId);
        void Write(string projectId, string data);
    }
}
