// Stand-in for the visual programming engine: its model, which opens one graph at a time into its workspace.
using System.IO;
using Dynamo.Core;
using Dynamo.Graph.Workspaces;
using Dynamo.Scheduler;

namespace Dynamo.Models
{
    public class DynamoModel
    {
        public enum DynamoModelState { NotStarted, StartedUIless, StartedUI }

        protected DynamoModel(DynamoModelState state, TaskProcessMode processMode)
        {
            State = state;
            Scheduler = new DynamoScheduler(processMode);
        }

        public DynamoModelState State { get; private set; }
        public PathManager PathManager { get; } = new PathManager();
        public DynamoScheduler Scheduler { get; }
        public HomeWorkspaceModel CurrentWorkspace { get; private set; } = new HomeWorkspaceModel();

        /// <summary>Opens a graph (the contents of a .dyn file) in place of the one open.</summary>
        public void OpenFileFromJson(string fileContents, bool forceManualExecutionMode) =>
            CurrentWorkspace = HomeWorkspaceModel.FromJson(fileContents, string.Empty, this);

        public void OpenFileFromPath(string filePath, bool forceManualExecutionMode) =>
            CurrentWorkspace = HomeWorkspaceModel.FromJson(File.ReadAllText(filePath), filePath, this);

        public void ShutDown()
        {
            CurrentWorkspace.Clear();
            State = DynamoModelState.NotStarted;
        }
    }
}
