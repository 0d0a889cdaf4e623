// Stand-in for the open IFC exporter's user interface library: how its export dialog was closed.
namespace BIM.IFC.Export.UI
{
    public enum IFCExportResult
    {
        Invalid,
        Cancel,
        ExportButton,
        Error,
    }
}
