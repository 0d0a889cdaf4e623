// Stand-in for the script player's library: what the player does with the engine: runs graphs through its host, and
// keeps the folders trusted to open graphs from.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace DynamoPlayer
{
    public class DynamoModelWorkflows
    {
        private readonly PlayerHostDynamo m_host;
        private readonly HashSet<string> m_trusted = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public DynamoModelWorkflows(PlayerHostDynamo host, IDynamoPlayerLogger<DynamoModelWorkflows> logger)
        {
            m_host = host;
        }

        internal Task<GraphResult> Run(RunGraph run) => m_host.Queue(run);

        /// <summary>Whether the folder, or one above it, is trusted.</summary>
        internal bool IsTrusted(string path)
        {
            for (var folder = Path.GetFullPath(path); !string.IsNullOrEmpty(folder); folder = Path.GetDirectoryName(folder))
            {
                lock (m_trusted)
                {
                    if (m_trusted.Contains(folder)) return true;
                }
            }
            return false;
        }

        internal void Trust(string path)
        {
            lock (m_trusted) m_trusted.Add(Path.GetFullPath(path));
        }
    }
}
