// Stand-in for the exchange-format producer library: what one translation is given, a document and either an output file or a blob list.
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ATFRevitProducerTranslator
{
    public class ATFPTranslationArguments
    {
        public ATFPTranslationArguments(Document document, string outputLocation, string exportOptions)
        {
            Document = document;
            OutputLocation = outputLocation;
            Options = exportOptions;
        }

        public ATFPTranslationArguments(Document document, string serializationOptions, List<Blob> blobs)
        {
            Document = document;
            Options = serializationOptions;
            Blobs = blobs;
        }

        public Document Document { get; }
        /// <summary>The exchange file to write; null when the translation fills <see cref="Blobs"/>.</summary>
        public string OutputLocation { get; }
        /// <summary>"name=value" pairs separated by ';': ViewId (the view whose hidden categories stay out), ATFMajorVersion.</summary>
        public string Options { get; }
        public List<Blob> Blobs { get; }
    }
}
