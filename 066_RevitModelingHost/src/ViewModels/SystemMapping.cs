using Autodesk.Revit.DB;

namespace RevitModelingHost.ViewModels
{
    /// <summary>A row of the piping systems page: a P&amp;ID service and the piping system type its pipes take.</summary>
    public class SystemMapping : SettingsViewModel
    {
        public string PnIDServiceFullName { get; set; }
        public ElementId PipingSystemTypeId { get; set; } = ElementId.InvalidElementId;
    }
}
