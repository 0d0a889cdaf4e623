// Stand-in for the host's API: the value providers of external-button parameters, by the shared parameter's GUID.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public static class ParamDefExternalButtonValueProviderRegistry
    {
        private static readonly Dictionary<Guid, IParamDefExternalButtonValueProvider> Providers = new Dictionary<Guid, IParamDefExternalButtonValueProvider>();

        public static void RegisterProvider(Guid parameterGuid, IParamDefExternalButtonValueProvider provider) => Providers[parameterGuid] = provider;
        public static void UnregisterProvider(Guid parameterGuid) => Providers.Remove(parameterGuid);

        /// <summary>Stand-in plumbing: the provider the host asks for the parameter's text.</summary>
        public static IParamDefExternalButtonValueProvider GetProvider(Guid parameterGuid) => Providers.TryGetValue(parameterGuid, out var provider) ? provider : null;
    }
}
