// Stand-in for the host CAD program: its translation to the exchange format, which it hands to the active server of its
// translation service (part 058's server), as its headless translation engine does for the translation broker (part 014).
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.ExternalService.ExternalServices;

namespace Host
{
    public static class AtfTranslationJob
    {
        /// <summary>"ATF_TRANSLATE:OUTPUT[,OPTIONS]": the open model into the exchange file (options: "ViewId=5;ATFMajorVersion=13").</summary>
        public static string Translate(HostSession session)
        {
            if (!(Server() is IATFTranslationServer server))
            {
                return "no translation server";
            }
            var arguments = (session.JobArguments ?? string.Empty).Split(new[] { ',' }, 2);
            var data = new ATFTranslationServiceData(session.ActiveUIDocument.Document, arguments[0], arguments.Length > 1 ? arguments[1] : string.Empty);
            session.Output.WriteLine($"host: {data.DocumentToTranslate.Title} to {data.OutputLocation} goes to {server.GetName()}");
            return server.Translate(data) ? "translated" : "not translated";
        }

        /// <summary>"ATF_TRANSLATE_GEOMETRY[:OPTIONS]": the open model into geometry blobs in memory, counted.</summary>
        public static string TranslateGeometry(HostSession session)
        {
            if (!(Server() is IATFTranslationServer server))
            {
                return "no translation server";
            }
            var data = new ATFTranslationServiceGeometryData(session.ActiveUIDocument.Document, session.JobArguments ?? string.Empty);
            if (!server.Translate(data))
            {
                return "not translated";
            }
            var blobs = data.GetResult();
            return $"translated: {blobs.Count} blobs, {blobs.Sum(b => b.Data.Length)} bytes";
        }

        private static IExternalServer Server()
        {
            var service = (SingleServerService)ExternalServiceRegistry.GetService(BuiltInExternalServices.ATFTranslationService);
            return service.GetServer(service.GetActiveServerId());
        }
    }
}
