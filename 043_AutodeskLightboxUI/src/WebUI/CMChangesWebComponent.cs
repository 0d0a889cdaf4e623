using Autodesk.Revit.WebUI;

namespace Autodesk.LightboxUI.WebUI
{
    /// <summary>
    /// The changes review page's configuration provider: the page lives under the web UI's base address.
    /// </summary>
    public class CMChangesConfigurationProvider : RevitWebUIConfigurationProvider
    {
    }

    /// <summary>
    /// The changes review page of coordination models.
    /// </summary>
    public class CMChangesWebComponent : WebUIComponentBase
    {
        bool UseBetaVersion { get; set; }

        public CMChangesWebComponent(IWebUIConfigurationProvider config, bool bUseBetaVersion = false) : base(config)
        {
            UseBetaVersion = bUseBetaVersion;
        }

        /// <summary>
        /// The version selects which published copy of the page is loaded.
        /// </summary>
        public override string Version => UseBetaVersion ? "v1-beta" : "v1";

        public override string Name => "cmchanges";
    }
}
