// Stand-in for the host's API: what the host hands the translation server to write an exchange file.
namespace Autodesk.Revit.DB
{
    public class ATFTranslationServiceData
    {
        public ATFTranslationServiceData(Document document, string outputLocation, string exportOptions)
        {
            DocumentToTranslate = document;
            OutputLocation = outputLocation;
            ExportOptions = exportOptions;
        }

        public Document DocumentToTranslate { get; }
        public string OutputLocation { get; }
        /// <summary>The export options as the host passes them on: "name=value" pairs separated by ';' (empty: the defaults).</summary>
        public string ExportOptions { get; }
    }
}
