// Stand-in for the host's API: the registry of the host's external services (those of BuiltInExternalServices).
using System.Collections.Generic;
using Autodesk.Revit.DB.ExternalService.ExternalServices;

namespace Autodesk.Revit.DB.ExternalService
{
    public static class ExternalServiceRegistry
    {
        /// <summary>
        /// Only these built-in ids are present, and the stub has nothing like the host's
        /// RegisterService, so an add-in can't add a service of its own here and GetService gives
        /// null for any other id.
        /// </summary>
        private static readonly Dictionary<ExternalServiceId, ExternalService> s_services = new Dictionary<ExternalServiceId, ExternalService>
        {
            [BuiltInExternalServices.CloudExternalService] = new SingleServerService(BuiltInExternalServices.CloudExternalService),
            [BuiltInExternalServices.EntitlementExternalService] = new SingleServerService(BuiltInExternalServices.EntitlementExternalService),
            [BuiltInExternalServices.ExternalResourceService] = new ExternalService(BuiltInExternalServices.ExternalResourceService),
            [BuiltInExternalServices.StructuralSectionsService] = new SingleServerService(BuiltInExternalServices.StructuralSectionsService),
            [BuiltInExternalServices.ExternalParameterService] = new SingleServerService(BuiltInExternalServices.ExternalParameterService),
            [BuiltInExternalServices.CustomFieldEditPropertiesService] = new ExternalService(BuiltInExternalServices.CustomFieldEditPropertiesService),
            [BuiltInExternalServices.ViewSheetSetUIService] = new SingleServerService(BuiltInExternalServices.ViewSheetSetUIService),
            [BuiltInExternalServices.MemberForcesService] = new SingleServerService(BuiltInExternalServices.MemberForcesService),
            [BuiltInExternalServices.RebarUpdateService] = new ExternalService(BuiltInExternalServices.RebarUpdateService),
            [BuiltInExternalServices.SiteInsertService] = new SingleServerService(BuiltInExternalServices.SiteInsertService),
            [BuiltInExternalServices.SiteLinkerUIService] = new ExternalService(BuiltInExternalServices.SiteLinkerUIService),
            [BuiltInExternalServices.ExternalDataManagerService] = new MultiServerService(BuiltInExternalServices.ExternalDataManagerService),
            [BuiltInExternalServices.ExternalResourceUIService] = new ExternalService(BuiltInExternalServices.ExternalResourceUIService),
            [BuiltInExternalServices.ExternalUIService] = new SingleServerService(BuiltInExternalServices.ExternalUIService),
            [BuiltInExternalServices.SnappingService] = new MultiServerService(BuiltInExternalServices.SnappingService),
            [BuiltInExternalServices.ExternalDataTypeService] = new ExternalService(BuiltInExternalServices.ExternalDataTypeService),
            [BuiltInExternalServices.ATFTranslationService] = new SingleServerService(BuiltInExternalServices.ATFTranslationService),
            [BuiltInExternalServices.ModifyConnectionParametersService] = new SingleServerService(BuiltInExternalServices.ModifyConnectionParametersService),
            [BuiltInExternalServices.HoleDefinitionService] = new SingleServerService(BuiltInExternalServices.HoleDefinitionService),
            [BuiltInExternalServices.ModifyConnectionRangesService] = new SingleServerService(BuiltInExternalServices.ModifyConnectionRangesService),
        };

        /// <summary>The service of this id; null when the host has none.</summary>
        public static ExternalService GetService(ExternalServiceId serviceId) =>
            s_services.TryGetValue(serviceId, out var service) ? service : null;

        /// <summary>Stand-in plumbing: empties every service, as a new host session starts with none.</summary>
        public static void Reset()
        {
            foreach (var id in new List<ExternalServiceId>(s_services.Keys))
            {
                s_services[id] = s_services[id] is SingleServerService ? new SingleServerService(id)
                    : s_services[id] is MultiServerService ? new MultiServerService(id) : new ExternalService(id);
            }
        }
    }
}
