// Stand-in for the viewer core implementation: the data-management client. It reads accounts, projects, items and
// versions from the service on this machine (LightboxCore.ServiceEndpoint) under the service's REST paths, signed
// with the caller's token; a resource the service does not hold reads as null.
using System;
using System.Threading.Tasks;
using LightboxCore;
using LightboxCore.DM;
using LightboxCore.Model;
using Version = LightboxCore.DM.Version;

namespace LightboxCoreImpl
{
    public class DMApiProxy : IDMApiProxy
    {
        private readonly ServiceEnvironment m_environment;
        private readonly Func<string> m_token;

        public DMApiProxy(ServiceEnvironment environment, Func<string> token)
        {
            m_environment = environment;
            m_token = token;
        }

        private Task<T> Get<T>(string path) where T : class => ServiceEndpoint.GetAsync<T>(path, m_token());

        private static string Escape(string value) => Uri.EscapeDataString(value);

        public Task<Account> GetAccountAsync(string accountId) => Get<Account>($"project/v1/hubs/{Escape(accountId)}");

        public Task<Projects> GetProjectsAsync(string hubId) => Get<Projects>($"project/v1/hubs/{Escape(hubId)}/projects");

        public Task<Project> GetProjectAsync(string hubId, string projectId) => Get<Project>($"project/v1/hubs/{Escape(hubId)}/projects/{Escape(projectId)}");

        public Task<Item> GetItemAsync(string projectId, string itemId, bool includePathInProject) => Get<Item>($"data/v1/projects/{Escape(projectId)}/items/{Escape(itemId)}");

        public Task<Versions> GetItemVersionsAsync(string projectId, string itemId) => Get<Versions>($"data/v1/projects/{Escape(projectId)}/items/{Escape(itemId)}/versions");

        public Task<Version> GetVersionAsync(string projectId, string versionId) => Get<Version>($"data/v1/projects/{Escape(projectId)}/versions/{Escape(versionId)}");
    }
}
