using Autodesk.Revit.ApplicationServices;
using Newtonsoft.Json;

namespace UnifiedParameters.Helpers
{
    /// <summary>
    /// The product details the parameters page asks for, serialized to JSON under camel-case keys.
    /// </summary>
    public class RevitProductInfo
    {
        [JsonProperty("productVersion")] public string ProductVersion { get; set; }
        [JsonProperty("language")] public string Language { get; set; }
        [JsonProperty("productSubVersion")] public string ProductSubVersion { get; set; }

        public RevitProductInfo(ControlledApplication application)
        {
            ProductVersion = application.VersionNumber;
            // The language name is converted to the locale form the page uses.
            Language = UserInterfaceUtility.Framework.Locale.LocaleHelper.convertLanguage(application.Language.ToString());
            ProductSubVersion = application.SubVersionNumber;
        }
    }
}
