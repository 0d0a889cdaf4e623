// Stand-in for the host's API: what the host hands the translation server to translate a document into geometry blobs in memory.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ATFTranslationServiceGeometryData
    {
        private List<Blob> m_result;

        public ATFTranslationServiceGeometryData(Document document, string serializationOptions)
        {
            Document = document;
            SerializationOptions = serializationOptions;
        }

        public Document Document { get; }
        public string SerializationOptions { get; }

        public void SetResult(IList<Blob> blobs) => m_result = new List<Blob>(blobs);

        /// <summary>Stand-in plumbing: the blobs the server handed back; null when it set none.</summary>
        public IList<Blob> GetResult() => m_result;
    }
}
