// Stand-in for the model server's data storage library: the settings of a model's storage (its region and bucket) and the provider that serves it.
using System.Collections.Generic;

namespace Autodesk.RevitServer.Storage
{
    public class RevitServerStorageConfiguration
    {
        public RevitServerStorageConfiguration(Dictionary<string, string> attributes, string providerName)
        {
            Attributes = attributes;
            ProviderName = providerName;
        }

        public Dictionary<string, string> Attributes { get; }

        public string ProviderName { get; }
    }
}
