using Autodesk.Revit.DB;

namespace RevitModelingHost.ViewModels
{
    /// <summary>A row of the object mapping page: a P&amp;ID class and the family type its parts are placed with.</summary>
    public class ObjectMapping : SettingsViewModel
    {
        public string PnIDTableId { get; set; }
        public string PnIDDisplayName { get; set; }
        /// <summary>Where the class stands among the diagram's classes, e.g. "EngineeringItems/InlineAssets/HandValves/GateValve".</summary>
        public string PnIDClassPath { get; set; }
        public ElementId FamilyTypeId { get; set; } = ElementId.InvalidElementId;
        public bool IsMapped => FamilyTypeId != ElementId.InvalidElementId;
    }
}
