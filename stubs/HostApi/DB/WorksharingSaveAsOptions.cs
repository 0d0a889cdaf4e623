// Stand-in for the host's API: the worksharing options of a Save As (save as central, worksets opened by default).
namespace Autodesk.Revit.DB
{
    public class WorksharingSaveAsOptions
    {
        public bool SaveAsCentral { get; set; }
        public SimpleWorksetConfiguration OpenWorksetsDefault { get; set; } = SimpleWorksetConfiguration.AskUserToSpecify;
        public bool ClearTransmitted { get; set; }
    }
}
