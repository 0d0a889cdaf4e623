// Stand-in for the host's API: the options of opening a model.
namespace Autodesk.Revit.DB
{
    public class OpenOptions
    {
        private WorksetConfiguration m_worksetConfiguration = new WorksetConfiguration(WorksetConfigurationOption.OpenLastViewed);

        public OpenForeignOption OpenForeignOption { get; set; } = OpenForeignOption.Prompt;

        public bool Audit { get; set; }

        public bool AllowOpeningLocalByWrongUser { get; set; }

        public DetachFromCentralOption DetachFromCentralOption { get; set; } = DetachFromCentralOption.DoNotDetach;

        public void SetOpenWorksetsConfiguration(WorksetConfiguration openConfiguration) => m_worksetConfiguration = openConfiguration;

        public WorksetConfiguration GetOpenWorksetsConfiguration() => m_worksetConfiguration;
    }
}
