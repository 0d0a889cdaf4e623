// Stand-in for the script player's library: the player's host over the visual programming engine's model. The server
// queues the player's runs here; the host application runs the next one when it is idle, one at a time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Dynamo.Graph.Nodes;
using Dynamo.Models;
using Dynamo.ViewModels;

namespace DynamoPlayer
{
    public class PlayerHostDynamo
    {
        private readonly object m_lock = new object();
        private readonly Queue<(RunGraph run, TaskCompletionSource<GraphResult> done)> m_waiting = new Queue<(RunGraph, TaskCompletionSource<GraphResult>)>();
        private Task<GraphResult> m_inProgress;

        public PlayerHostDynamo(DynamoModel model, IDynamoPlayerLogger<PlayerHostDynamo> logger)
        {
            DynamoModel = model;
            LogMessage = logger;
        }

        public PlayerAppProcess AppProcess { get; set; }
        public DynamoModel DynamoModel { get; set; }
        public DynamoViewModel DynamoViewModel { get; set; }
        protected IDynamoPlayerLogger LogMessage { get; }

        /// <summary>The host document's name as the player was last told it.</summary>
        public string DocumentName { get; private set; } = string.Empty;

        public void SendDocumentName(string documentName) => DocumentName = documentName ?? string.Empty;

        /// <summary>Asks the host application to run the waiting runs: the default host runs them at once.</summary>
        protected virtual void RaiseExecutionEvent()
        {
            while (HasActionWaiting())
            {
                RunAction();
            }
        }

        /// <summary>Lets the user pick an input node's value in the host; the default host has nothing to pick from.</summary>
        public virtual void ExecuteNode(NodeModel node)
        {
        }

        /// <summary>Queues a run; its result comes when the host has run it.</summary>
        internal Task<GraphResult> Queue(RunGraph run)
        {
            var done = new TaskCompletionSource<GraphResult>();
            lock (m_lock)
            {
                m_waiting.Enqueue((run, done));
            }
            RaiseExecutionEvent();
            return done.Task;
        }

        protected bool HasAction()
        {
            lock (m_lock) return m_waiting.Count > 0 || m_inProgress != null;
        }

        protected bool HasActionWaiting()
        {
            lock (m_lock) return m_waiting.Count > 0;
        }

        /// <summary>Whether the next run asks for the engine's window.</summary>
        protected bool ActionRequiresUI
        {
            get { lock (m_lock) return m_waiting.Count > 0 && m_waiting.Peek().run.ShowUI; }
        }

        protected DynamoModel.DynamoModelState GetDynamoModelState() => DynamoModel?.State ?? DynamoModel.DynamoModelState.NotStarted;

        protected bool IsDynamoModelBusy()
        {
            lock (m_lock) return m_inProgress != null && !m_inProgress.IsCompleted;
        }

        /// <summary>Forgets the run that finished.</summary>
        protected void RemovePlayerItemInProgress()
        {
            lock (m_lock) m_inProgress = null;
        }

        /// <summary>Drops the waiting runs: each fails.</summary>
        protected void RemoveWaitingAction()
        {
            lock (m_lock)
            {
                while (m_waiting.Count > 0)
                {
                    m_waiting.Dequeue().done.TrySetResult(Failed("the host has no document to run the graph on"));
                }
            }
        }

        /// <summary>Runs the next waiting run on the engine's model.</summary>
        protected void RunAction()
        {
            (RunGraph run, TaskCompletionSource<GraphResult> done) next;
            lock (m_lock)
            {
                if (m_waiting.Count == 0) return;
                next = m_waiting.Dequeue();
                m_inProgress = next.done.Task;
            }
            try
            {
                next.done.TrySetResult(Run(next.run));
            }
            catch (Exception e)
            {
                LogMessage?.LogError(e, "graph run failed");
                next.done.TrySetResult(Failed(e.Message));
            }
        }

        private GraphResult Run(RunGraph run)
        {
            var model = DynamoModel ?? throw new InvalidOperationException("The engine's model is not started.");
            switch (run.Target)
            {
                case PathGraphTarget path:
                    if (path.ForceReopen || model.CurrentWorkspace.FileName != path.Path) model.OpenFileFromPath(path.Path, true);
                    break;
                case JsonGraphTarget json:
                    model.OpenFileFromJson(json.Contents, true);
                    break;
                default:
                    throw new ArgumentException("The run names no graph.");
            }
            var workspace = model.CurrentWorkspace;
            var issues = new List<NodeIssue>();
            foreach (var input in run.Inputs ?? new List<NodeValue>())
            {
                var node = workspace.Nodes.FirstOrDefault(n => n.GUID == input.NodeId);
                if (node == null || !node.UpdateValue(new UpdateValueParams("Value", Convert.ToString(input.Value, CultureInfo.InvariantCulture))))
                {
                    issues.Add(new NodeIssue { NodeId = input.NodeId, Message = "no input node takes this value" });
                }
            }
            foreach (var node in workspace.Nodes.Where(n => run.Select?.Contains(n.GUID) == true))
            {
                ExecuteNode(node);
            }
            workspace.Run();
            return new GraphResult
            {
                Status = "completed",
                Info = new GraphInfo
                {
                    Name = workspace.Name,
                    Id = string.IsNullOrEmpty(workspace.FileName) ? "json" : workspace.FileName,
                    Outputs = workspace.Nodes.Where(n => n.IsSetAsOutput).Select(n => new Node { Id = n.GUID, Name = n.Name, Value = n.CachedValue }).ToList(),
                    Issues = issues,
                },
            };
        }

        private static GraphResult Failed(string message) =>
            new GraphResult { Status = "failed", Info = new GraphInfo { Issues = new List<NodeIssue> { new NodeIssue { Message = message } } } };

        /// <summary>The host application shuts down: the waiting runs fail.</summary>
        public void HandleHostShutdown()
        {
            lock (m_lock)
            {
                while (m_waiting.Count > 0)
                {
                    m_waiting.Dequeue().done.TrySetResult(Failed("the host shut down"));
                }
            }
        }
    }
}
