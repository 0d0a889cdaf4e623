/*
 * Looks up the cloud resource server through Revit's external resource service. The Guid property
 * and the lookup both use Link.A360ResourceServer.ServerId, so they always refer to the same
 * server. Registration is passed straight to Link.A360ResourceServer.
 */
using System;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.ExternalService.ExternalServices;

namespace Autodesk.Revit.CloudWorksharing.DocumentManagement
{
    public class CloudWorksharingDocumentManagementService : ICloudWorksharingDocumentManagementService
    {
        public Guid A360ResourceServerId
        {
            get { return Link.A360ResourceServer.ServerId; }
        }

        public IA360ResourceServer GetA360ResourceServer()
        {
            var externalResourceService = ExternalServiceRegistry.GetService(BuiltInExternalServices.ExternalResourceService);
            if (externalResourceService == null)
            {
                return null;
            }

            // The `as` cast gives null rather than throwing when the server under that id is not
            // an IA360ResourceServer. So callers get null both here and when the service itself is
            // missing.
            return externalResourceService.GetServer(Link.A360ResourceServer.ServerId) as IA360ResourceServer;
        }

        public bool ManageA360ResourceServerRegistration(Autodesk.Revit.ApplicationServices.Application app, Autodesk.Revit.DB.Document doc)
        {
            return Link.A360ResourceServer.ManageA360ResourceServerRegistration(app, doc);
        }
    }
}
