// Stand-in for the host's API: the server of the host's exchange-format translation service (BuiltInExternalServices.ATFTranslationService).
using Autodesk.Revit.DB.ExternalService;

namespace Autodesk.Revit.DB
{
    public interface IATFTranslationServer : IExternalServer
    {
        /// <summary>Translates the document into the exchange file at the output location.</summary>
        bool Translate(ATFTranslationServiceData data);

        /// <summary>Translates the document into geometry blobs, handed back through the data's result.</summary>
        bool Translate(ATFTranslationServiceGeometryData data);
    }
}
