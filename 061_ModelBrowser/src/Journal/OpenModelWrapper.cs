/*
 * Opens a model described by a JSON string and journals the request first. Execute deserializes
 * the string, and when the model guid is missing it looks the guids up in the cloud by region,
 * project, folder and name. It then journals the action and opens the model through the shared
 * utility.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using ModelBrowser.Helpers;
using Control = System.Windows.Controls.Control;

namespace ModelBrowser.Journal
{
    class OpenModelWrapper
    {
        /// <summary>
        /// Serializes six fields of the file info and emits
        /// "&lt;OpenDocumentEvent&gt;:&lt;action&gt;:&lt;json&gt;"; with action "Open" the journal
        /// line reads "...:Open:{...}".
        /// </summary>
        private static void RecordJournal(Control uiControl, string action, RevitFileInfo revitFileInfo)
        {
            var item = new JournalItem(revitFileInfo.Id, revitFileInfo.ProjectGuid,
                revitFileInfo.ModelGuid, revitFileInfo.DisplayName, revitFileInfo.Region, revitFileInfo.ModelVersion.ToString());
            var para = JsonConvert.SerializeObject( item );
            UIFrameworkServices.JournalService.journalRibbonEvent(ModelBrowserAddinEvent.OpenDocumentEvent + ":" + action + ":"+para);
        }

        /// <summary>
        /// True only when ModelGuid is empty and ProjectId, FolderId and DisplayName are all set.
        /// With ModelGuid "" and FolderId "", no lookup runs and the guids stay as deserialized.
        /// </summary>
        private static bool NeedGetModelInfoFromModelPath(RevitFileInfoExtension revitFileInfo)
        {
            return string.IsNullOrEmpty(revitFileInfo.ModelGuid) 
                   && !string.IsNullOrEmpty(revitFileInfo.ProjectId) 
                   && !string.IsNullOrEmpty(revitFileInfo.FolderId) 
                   && !string.IsNullOrEmpty(revitFileInfo.DisplayName);
        }

        public static void Execute(UIApplication revitApp, Control control, string action, string item)
        {
            var revitFileInfo = JsonConvert.DeserializeObject<RevitFileInfoExtension>(item);
            if (NeedGetModelInfoFromModelPath(revitFileInfo))
            {
                var cloudModelInfo = Autodesk.Revit.ApplicationServices.Application.GetCloudGUIDsByCloudModelInfo(
                    revitFileInfo.Region, revitFileInfo.ProjectId, revitFileInfo.FolderId, revitFileInfo.DisplayName);

                // Both keys must exist and both values be non-empty before either field is
                // overwritten, so a partial answer leaves both guids unchanged.
                if (cloudModelInfo.TryGetValue("ModelGuid", out var guidModel) && 
                    cloudModelInfo.TryGetValue("ProjectGuid", out var guidProject) && 
                    !string.IsNullOrEmpty(guidModel) &&
                    !string.IsNullOrEmpty(guidProject))
                {
                    revitFileInfo.ModelGuid = guidModel;
                    revitFileInfo.ProjectGuid = guidProject;
                }
                else
                {
                    // The failure is only written to the journal. Execution still goes on to
                    // journal and open the model with the guids it already had.
                    revitApp.Application.WriteJournalComment(
                        "Failed to open the cloud model with the invalid model guid or project guid.", true);
                }     
            }

            // The journal entry is written after the lookup, so it holds the resolved guids, and
            // before the model is opened.
            RecordJournal(control, action, revitFileInfo);
            ModelBrowserApplication.Utility.OpenModel(revitApp, action, revitFileInfo);
        }

        public OpenModelWrapper()
        {
        }
    }
}
