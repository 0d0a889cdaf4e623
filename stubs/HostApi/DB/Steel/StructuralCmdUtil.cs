// Stand-in for the host's API: which host commands may run while the steel model has a task in progress.
namespace Autodesk.Revit.DB.Steel
{
    public static class StructuralCmdUtil
    {
        /// <summary>The stand-in's rule: while a steel task is in progress, none of the edit commands the steel add-in binds may run.</summary>
        public static bool CanExecuteCommand(Document document, int commandId, bool taskInProgress) => !taskInProgress;
    }
}
