/*
 * Reads and writes one endpoint's scheme, host, port and path as attributes of a configuration
 * element. Each property goes through the base class's indexer under a key from
 * ConfigurationConstants, so the attribute name in the attribute and in the getter and setter
 * always match.
 */
using System.Configuration;

namespace Autodesk.Revit.Config.Client.Configuration
{
    /// <summary>
    /// The scheme, host, port and path of one service endpoint, as the settings wrapper hands it out.
    /// </summary>
    public class EndpointElement : ConfigurationElement
    {
        [ConfigurationProperty(ConfigurationConstants.SchemeProperty)]
        public string Scheme
        {
            get { return (string)this[ConfigurationConstants.SchemeProperty]; }
            set { this[ConfigurationConstants.SchemeProperty] = value; }
        }

        [ConfigurationProperty(ConfigurationConstants.HostProperty)]
        public string Host
        {
            get { return (string)this[ConfigurationConstants.HostProperty]; }
            set { this[ConfigurationConstants.HostProperty] = value; }
        }

        [ConfigurationProperty(ConfigurationConstants.PortProperty)]
        public int Port
        {
            // The cast relies on the configuration system having converted the attribute's text to
            // int, the declared type of this property, when it loaded the section.
            get { return (int)this[ConfigurationConstants.PortProperty]; }
            set { this[ConfigurationConstants.PortProperty] = value; }
        }

        [ConfigurationProperty(ConfigurationConstants.PathProperty)]
        public string Path
        {
            get { return (string)this[ConfigurationConstants.PathProperty]; }
            set { this[ConfigurationConstants.PathProperty] = value; }
        }
    }
}
