// Stand-in for the host's API: the click handlers of external-button parameters, by the shared parameter's GUID.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.UI
{
    public static class ParamDefExternalButtonUIProviderRegistry
    {
        private static readonly Dictionary<Guid, IParamDefExternalButtonUIProvider> Providers = new Dictionary<Guid, IParamDefExternalButtonUIProvider>();

        public static void RegisterProvider(Guid parameterGuid, IParamDefExternalButtonUIProvider provider) => Providers[parameterGuid] = provider;
        public static void UnregisterProvider(Guid parameterGuid) => Providers.Remove(parameterGuid);

        /// <summary>Stand-in plumbing: the provider the host calls when the button is clicked.</summary>
        public static IParamDefExternalButtonUIProvider GetProvider(Guid parameterGuid) => Providers.TryGetValue(parameterGuid, out var provider) ? provider : null;
    }
}
