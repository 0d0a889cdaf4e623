// Stand-in for the open IFC exporter's user interface library: the application that puts its export dialog in the host's place,
// with the document and the edited-configurations flag that the dialog shares.
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace BIM.IFC.Export.UI
{
    public class IFCCommandOverrideApplication : IExternalApplication
    {
        /// <summary>The document the export dialog works on.</summary>
        public static Document TheDocument { get; set; }

        /// <summary>Set when the dialog's user may have edited a configuration.</summary>
        public static bool PotentiallyUpdatedConfigurations { get; set; }

        public Result OnStartup(UIControlledApplication application) => Result.Succeeded;

        public Result OnShutdown(UIControlledApplication application) => Result.Succeeded;
    }
}
