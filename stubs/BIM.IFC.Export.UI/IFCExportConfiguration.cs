// Stand-in for the open IFC exporter's user interface library: one named set of IFC export settings, which it writes into the host's options.
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;

namespace BIM.IFC.Export.UI
{
    public class IFCExportConfiguration
    {
        public string Name { get; set; }
        public IFCVersion IFCVersion { get; set; } = IFCVersion.IFC2x3CV2;
        public IFCFileFormat IFCFileType { get; set; } = IFCFileFormat.Ifc;
        public int SpaceBoundaries { get; set; }
        public bool ExportBaseQuantities { get; set; }
        public bool SplitWallsAndColumns { get; set; }
        public bool VisibleElementsOfCurrentView { get; set; }
        public bool IsBuiltIn { get; set; }

        /// <summary>The settings of this session, which the user may change without saving them.</summary>
        public static IFCExportConfiguration GetInSession() => new IFCExportConfiguration { Name = "<In-Session Setup>" };

        public IFCExportConfiguration Clone() => (IFCExportConfiguration)MemberwiseClone();

        /// <summary>Writes the settings into the options; the view filters the elements only when just the visible ones are exported.</summary>
        public void UpdateOptions(IFCExportOptions options, ElementId activeViewId)
        {
            options.FileVersion = IFCVersion;
            options.SpaceBoundaryLevel = SpaceBoundaries;
            options.ExportBaseQuantities = ExportBaseQuantities;
            options.WallAndColumnSplitting = SplitWallsAndColumns;
            options.FilterViewId = VisibleElementsOfCurrentView ? activeViewId : ElementId.InvalidElementId;
            options.AddOption("ExportVisibleElementsInView", VisibleElementsOfCurrentView.ToString().ToLowerInvariant());
            options.AddOption("FileType", IFCFileType.ToString());
            options.AddOption("ConfigName", Name);
        }
    }
}
