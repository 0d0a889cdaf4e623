// Stand-in for the script player's library: the calls that the player's server (and add-ins) post to the engine.
using System.Threading.Tasks;

namespace DynamoPlayer
{
    public class DynamoController
    {
        private readonly DynamoControllerImplementation m_implementation;

        public DynamoController(DynamoControllerImplementation implementation)
        {
            m_implementation = implementation;
        }

        internal PlayerHostDynamo Host => m_implementation.Host;

        /// <summary>Runs a graph; the result comes once the host has run it.</summary>
        public Task<GraphResult> PostGraphRun(RunGraph run) => m_implementation.RunGraph(run);

        public Task<FolderTrust> PostTrustCheck(FolderPath folder) => Task.FromResult(m_implementation.CheckTrust(folder));

        public Task PostTrustAdd(FolderPath folder)
        {
            m_implementation.AddTrust(folder);
            return Task.CompletedTask;
        }
    }
}
