// Stand-in for the coordination-model change library: what the changes pane knows of a document: its cloud model
// references and the one selected (name, view, version, whether it has associations).
using Autodesk.LightboxDB;
using Autodesk.Revit.DB;

namespace LightboxDB
{
    public class RevitDocData
    {
        public Document RevitDocument { get; set; }
        public int CloudModelViewReferencesNo { get; set; }
        public string CurrentCloudModelName { get; set; }
        public string CurrentCloudModelViewName { get; set; }
        public int CurrentCloudModelVersion { get; set; } = -1;
        public bool CurrentCloudModelHasAssociations { get; set; }

        /// <summary>No cloud model selected.</summary>
        public void ResetCurrentCloudModelData()
        {
            CurrentCloudModelName = null;
            CurrentCloudModelViewName = null;
            CurrentCloudModelVersion = -1;
            CurrentCloudModelHasAssociations = false;
        }

        public JSRevitDocState GetJSRevitDocState() => new JSRevitDocState
        {
            CloudModelReferencesNumber = CloudModelViewReferencesNo,
            CurrentCloudModel = CurrentCloudModelName,
            CurrentCloudModelView = CurrentCloudModelViewName,
            CurrentCloudModelVersion = CurrentCloudModelVersion,
            CurrentCloudModelHasAssociations = CurrentCloudModelHasAssociations,
        };
    }
}
