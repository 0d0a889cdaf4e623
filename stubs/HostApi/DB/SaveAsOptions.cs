// Stand-in for the host's API: the options of saving a document under another name.
namespace Autodesk.Revit.DB
{
    public class SaveAsOptions
    {
        public bool OverwriteExistingFile { get; set; }

        private WorksharingSaveAsOptions m_worksharingOptions;

        public void SetWorksharingOptions(WorksharingSaveAsOptions worksharingOptions) => m_worksharingOptions = worksharingOptions;

        public WorksharingSaveAsOptions GetWorksharingOptions() => m_worksharingOptions;
    }
}
