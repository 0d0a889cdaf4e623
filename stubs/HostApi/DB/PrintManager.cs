// Stand-in for the host's API: a document's print settings: the print range and, for a selection, its view/sheet sets.
namespace Autodesk.Revit.DB
{
    public class PrintManager
    {
        private readonly ViewSheetSetting m_viewSheetSetting;

        internal PrintManager(Document document)
        {
            m_viewSheetSetting = new ViewSheetSetting(document);
        }

        public PrintRange PrintRange { get; set; } = PrintRange.Current;

        /// <summary>The view/sheet sets; only while the print range is Select.</summary>
        public ViewSheetSetting ViewSheetSetting => PrintRange == PrintRange.Select
            ? m_viewSheetSetting
            : throw new Autodesk.Revit.Exceptions.InvalidOperationException("The view/sheet settings are only available when the print range is Select.");
    }
}
