/*
 * Fixed English texts for the add-in's change name and its warnings: the steel engine failing to
 * start, and a steel task still running.
 */
namespace Autodesk.SteelConnectionsDB.Properties
{
    /// <summary>The part's strings.</summary>
    internal static class Resources
    {
        internal static string ChangeInfo_ObjectChange => "Update of a structural element's steel object";
        internal static string RvtExtWarning_ASEngineFailedToLoad => "The steel connections engine could not be started. Steel elements cannot be created or changed.";
        internal static string RvtExtWarning_TaskDlgTitle => "Steel Connections";
        /// <summary>
        /// Paired with TaskInProgressAddInfo, which tells the user to wait and retry.
        /// </summary>
        internal static string RvtExtWarning_TaskInProgressTitle => "Steel Connections: task in progress";
        internal static string RvtExtWarning_TaskInProgressAddInfo => "Wait until the steel model has finished updating, then try again.";
    }
}
