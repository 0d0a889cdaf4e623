// Stand-in for the viewer core library: the client of the cloud data-management service (accounts, projects, items, versions).
using System.Threading.Tasks;
using LightboxCore.Model;

namespace LightboxCore.DM
{
    public interface IDMApiProxy
    {
        Task<Account> GetAccountAsync(string accountId);
        Task<Projects> GetProjectsAsync(string hubId);
        Task<Project> GetProjectAsync(string hubId, string projectId);
        Task<Item> GetItemAsync(string projectId, string itemId, bool includePathInProject);
        Task<Versions> GetItemVersionsAsync(string projectId, string itemId);
        Task<Version> GetVersionAsync(string projectId, string versionId);
    }
}
