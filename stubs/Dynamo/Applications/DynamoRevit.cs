// Stand-in for the visual programming engine's host application: its command, which starts (or restarts) the engine's model on the active document.
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Dynamo.Applications.Models;
using Dynamo.Models;
using Dynamo.ViewModels;

namespace Dynamo.Applications
{
    public class DynamoRevit
    {
        public static RevitDynamoModel RevitDynamoModel { get; internal set; }
        public static DynamoViewModel RevitDynamoViewModel { get; private set; }

        /// <summary>
        /// Starts the model on the active document, with its window ("dynShowUI") or without; "dynModelShutDown" shuts a
        /// running model down first. A model that runs is kept. Fails without an application.
        /// </summary>
        public Result ExecuteCommand(DynamoRevitCommandData commandData)
        {
            if (commandData?.Application == null)
            {
                return Result.Failed;
            }
            var data = commandData.JournalData ?? new Dictionary<string, string>();
            bool Flag(string key) => data.TryGetValue(key, out var value) && bool.TryParse(value, out var set) && set;
            if (RevitDynamoModel != null && RevitDynamoModel.State != DynamoModel.DynamoModelState.NotStarted && !Flag("dynModelShutDown"))
            {
                return Result.Succeeded;
            }
            RevitDynamoModel?.ShutDown();
            // The engine works in the host's running user interface, the one its application started in.
            var application = DynamoRevitApp.UIControlledApplication?.getUIApplication() ?? commandData.Application;
            RevitDynamoModel = new RevitDynamoModel(application, Flag("dynShowUI"), Flag("dynAutomation"));
            RevitDynamoViewModel = new DynamoViewModel(RevitDynamoModel);
            return Result.Succeeded;
        }
    }
}
