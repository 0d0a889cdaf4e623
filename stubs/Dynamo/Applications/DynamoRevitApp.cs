// Stand-in for the visual programming engine's host application: it keeps the host's user interface for the script players.
using Autodesk.Revit.UI;
using Dynamo.Models;

namespace Dynamo.Applications
{
    public class DynamoRevitApp : IExternalApplication
    {
        public static UIControlledApplication UIControlledApplication { get; private set; }

        /// <summary>The engine's button is disabled while its window is open.</summary>
        public static bool DynamoButtonEnabled => DynamoRevit.RevitDynamoModel?.State != DynamoModel.DynamoModelState.StartedUI;

        public Result OnStartup(UIControlledApplication application)
        {
            UIControlledApplication = application;
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            DynamoRevit.RevitDynamoModel?.ShutDown();
            DynamoRevit.RevitDynamoModel = null;
            UIControlledApplication = null;
            return Result.Succeeded;
        }
    }
}
