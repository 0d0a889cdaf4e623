// Stand-in for the script player's library: the controller's work over a host and its workflows.
using System.Threading.Tasks;

namespace DynamoPlayer
{
    public class DynamoControllerImplementation
    {
        private readonly DynamoModelWorkflows m_workflows;

        public DynamoControllerImplementation(PlayerHostDynamo host, DynamoModelWorkflows workflows, IDynamoPlayerLogger<DynamoControllerImplementation> logger)
        {
            Host = host;
            m_workflows = workflows;
        }

        internal PlayerHostDynamo Host { get; }

        internal Task<GraphResult> RunGraph(RunGraph run) => m_workflows.Run(run);

        internal FolderTrust CheckTrust(FolderPath folder) => new FolderTrust { Path = folder.Path, IsTrusted = m_workflows.IsTrusted(folder.Path) };

        internal void AddTrust(FolderPath folder) => m_workflows.Trust(folder.Path);
    }
}
