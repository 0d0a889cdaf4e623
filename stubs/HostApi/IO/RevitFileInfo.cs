// Stand-in for the host's API: what a model file says about itself, read without opening the model (the host's
// file-reading library). The stand-in's model file is its JSON model: "format" (the release that saved it, else the
// host's own), "path" (where it was last saved, else the file itself), "central" {"path"} and "language".
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Xml;
using System.Xml.Linq;

namespace Autodesk.Revit.IO
{
    public class RevitFileInfo
    {
        public string Format { get; private set; }
        public string LastSavedPath { get; private set; }
        public string CentralPath { get; private set; }
        public Language LanguageWhenSaved { get; private set; }

        /// <summary>Reads the file's information; a file that is no model throws <see cref="NotSupportedException"/>.</summary>
        public RevitFileInfo(string filePath)
        {
            XElement model;
            try
            {
                using (var reader = JsonReaderWriterFactory.CreateJsonReader(File.ReadAllBytes(filePath), XmlDictionaryReaderQuotas.Max))
                {
                    model = XElement.Load(reader);
                }
            }
            catch (XmlException e)
            {
                throw new NotSupportedException($"'{filePath}' is not a model file.", e);
            }
            Format = model.Element("format")?.Value ?? new ApplicationServices.Application().VersionNumber;
            var savedPath = model.Element("path")?.Value;
            LastSavedPath = string.IsNullOrEmpty(savedPath) ? Path.GetFullPath(filePath) : savedPath;
            CentralPath = model.Element("central")?.Element("path")?.Value ?? string.Empty;
            LanguageWhenSaved = Enum.TryParse(model.Element("language")?.Value, out Language language) ? language : Language.English_USA;
        }
    }
}
