// Stand-in for the host's API: which worksets of a workshared model open.
namespace Autodesk.Revit.DB
{
    public class WorksetConfiguration
    {
        public WorksetConfiguration(WorksetConfigurationOption option)
        {
            Option = option;
        }

        /// <summary>Stand-in plumbing: the option it was made with.</summary>
        public WorksetConfigurationOption Option { get; }
    }
}
