// Stand-in for the host CAD program: its steel connection tools on the selected element (Modify Parameters and Ranges of Applicability of a
// structural connection, Hole Definition of a bolt pattern): the host hands the element's steel object to the active server of its service.
using System;
using System.Linq;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.ExternalService.ExternalServices;
using Autodesk.Revit.DB.Steel;
using Autodesk.Revit.DB.Structure;

namespace Host
{
    internal static class SteelConnectionJobs
    {
        /// <summary>The host's manager of the modeless editors it docks (the connection parameters editor).</summary>
        private static readonly ModelessUIManager s_modelessManager = new ModelessUIManager();

        public static string ModifyParameters(HostSession session) => Serve<IModifyConnectionParametersServer>(session, BuiltInExternalServices.ModifyConnectionParametersService,
            (server, document, uid) => server.ModifyConnectionParameters(new ModifyConnectionParametersServiceData(document, uid, session.UIApplication.MainWindowHandle, s_modelessManager)));

        public static string ModifyRanges(HostSession session) => Serve<IModifyConnectionRangesServer>(session, BuiltInExternalServices.ModifyConnectionRangesService,
            (server, document, uid) => server.ModifyConnectionRanges(new ModifyConnectionRangesServiceData(document, uid, session.UIApplication.MainWindowHandle)));

        public static string EditHoleDefinition(HostSession session) => Serve<IHoleDefinitionServer>(session, BuiltInExternalServices.HoleDefinitionService,
            (server, document, uid) => server.EditHoleDefinition(new HoleDefinitionServiceData(document, uid)));

        private static string Serve<TServer>(HostSession session, ExternalServiceId serviceId, Func<TServer, Autodesk.Revit.DB.Document, Guid, bool> call) where TServer : class, IExternalServer
        {
            var document = session.ActiveUIDocument.Document;
            var uid = session.ActiveUIDocument.Selection.GetElementIds().Select(id => SteelElementProperties.GetExternalId(document, id)).FirstOrDefault(id => id != Guid.Empty);
            if (uid == Guid.Empty)
            {
                return "no steel element selected";
            }
            var service = (SingleServerService)ExternalServiceRegistry.GetService(serviceId);
            if (!(service.GetServer(service.GetActiveServerId()) is TServer server))
            {
                return "no active server";
            }
            session.Output.WriteLine($"host: hands steel object {uid} to {server.GetName()}");
            return call(server, document, uid) ? "handled" : "not handled";
        }
    }
}
