namespace Autodesk.Revit.Config.Client.Configuration
{
    /// <summary>
    /// These names are property keys; the values are compared as strings, so changing their
    /// spelling or case changes which settings are found.
    /// </summary>
    internal static class ConfigurationConstants
    {
        /// <summary>
        /// Provides a constant for library path settings.
        /// </summary>
        public const string PathProperty = "path";

        /// <summary>
        /// Provides a constant for scheme property.
        /// </summary>
        public const string SchemeProperty = "scheme";

        /// <summary>
        /// Provides a constant for host property.
        /// </summary>
        public const string HostProperty = "host";

        /// <summary>
        /// Provides a constant for library name setting.
        /// </summary>
        public const string NameProperty = "name";

        /// <summary>
        /// Provides a constant for port key setting.
        /// </summary>
        public const string PortProperty = "port";
    }
}
