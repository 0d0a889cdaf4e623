// Stand-in for the host's API: the settings of an IFC export, with the named options an exporter reads.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.IFC
{
    public class IFCExportOptions
    {
        public IFCVersion FileVersion { get; set; } = IFCVersion.Default;
        public int SpaceBoundaryLevel { get; set; } = 1;
        public bool ExportBaseQuantities { get; set; }
        public bool WallAndColumnSplitting { get; set; }
        public ElementId FilterViewId { get; set; } = ElementId.InvalidElementId;

        /// <summary>Stand-in plumbing: the named options added, as the exporter reads them.</summary>
        public IDictionary<string, string> Options { get; } = new Dictionary<string, string>();

        public void AddOption(string name, string value) => Options[name] = value;
    }
}
