// Stand-in for the host's API: the ids of the host's own external services that add-ins serve.
using System;

namespace Autodesk.Revit.DB.ExternalService.ExternalServices
{
    /// <summary>
    /// This stub has only these twenty ids; others that the host has, such as
    /// DirectContext3DService, are missing.
    /// </summary>
    public static class BuiltInExternalServices
    {
        public static ExternalServiceId CloudExternalService { get; } = new ExternalServiceId(new Guid("5c1f0e9a-2b6d-4c1e-9f3a-0b11c10d0001"));
        public static ExternalServiceId ExternalResourceService { get; } = new ExternalServiceId(new Guid("5c1f0e9a-2b6d-4c1e-9f3a-0b11c10d0002"));
        public static ExternalServiceId EntitlementExternalService { get; } = new ExternalServiceId(new Guid("5c1f0e9a-2b6d-4c1e-9f3a-0b11c10d0003"));
        public static ExternalServiceId StructuralSectionsService { get; } = new ExternalServiceId(new Guid("5c1f0e9a-2b6d-4c1e-9f3a-0b11c10d0004"));
        public static ExternalServiceId ExternalParameterService { get; } = new ExternalServiceId(new Guid("5c1f0e9a-2b6d-4c1e-9f3a-0b11c10d0005"));
        public static ExternalServiceId CustomFieldEditPropertiesService { get; } = new ExternalServiceId(new Guid("5c1f0e9a-2b6d-4c1e-9f3a-0b11c10d0006"));
        public static ExternalServiceId ViewSheetSetUIService { get; } = new ExternalServiceId(new Guid("5c1f0e9a-2b6d-4c1e-9f3a-0b11c10d0007"));
        public static ExternalServiceId MemberForcesService { get; } = new ExternalServiceId(new Guid("5c1f0e9a-2b6d-4c1e-9f3a-0b11c10d0008"));
        public static ExternalServiceId RebarUpdateService { get; } = new ExternalServiceId(new Guid("5c1f0e9a-2b6d-4c1e-9f3a-0b11c10d0009"));
        public static ExternalServiceId SiteInsertService { get; } = new ExternalServiceId(new Guid("5c1f0e9a-2b6d-4c1e-9f3a-0b11c10d0010"));
        public static ExternalServiceId SiteLinkerUIService { get; } = new ExternalServiceId(new Guid("5c1f0e9a-2b6d-4c1e-9f3a-0b11c10d0011"));
        public static ExternalServiceId ExternalDataManagerService { get; } = new ExternalServiceId(new Guid("5c1f0e9a-2b6d-4c1e-9f3a-0b11c10d0012"));
        public static ExternalServiceId ExternalResourceUIService { get; } = new ExternalServiceId(new Guid("5c1f0e9a-2b6d-4c1e-9f3a-0b11c10d0016"));
        public static ExternalServiceId ExternalUIService { get; } = new ExternalServiceId(new Guid("5c1f0e9a-2b6d-4c1e-9f3a-0b11c10d0013"));
        public static ExternalServiceId SnappingService { get; } = new ExternalServiceId(new Guid("5c1f0e9a-2b6d-4c1e-9f3a-0b11c10d0014"));
        public static ExternalServiceId ExternalDataTypeService { get; } = new ExternalServiceId(new Guid("5c1f0e9a-2b6d-4c1e-9f3a-0b11c10d0015"));
        public static ExternalServiceId ATFTranslationService { get; } = new ExternalServiceId(new Guid("5c1f0e9a-2b6d-4c1e-9f3a-0b11c10d0058"));
        public static ExternalServiceId ModifyConnectionParametersService { get; } = new ExternalServiceId(new Guid("5c1f0e9a-2b6d-4c1e-9f3a-0b11c10d0106"));
        public static ExternalServiceId HoleDefinitionService { get; } = new ExternalServiceId(new Guid("5c1f0e9a-2b6d-4c1e-9f3a-0b11c10d0107"));
        public static ExternalServiceId ModifyConnectionRangesService { get; } = new ExternalServiceId(new Guid("5c1f0e9a-2b6d-4c1e-9f3a-0b11c10d0108"));
    }
}
