// Stand-in for the host's API: the environments the host's web services sign in to.
namespace Autodesk.Revit
{
    public enum AdWebServicesEnvironment
    {
        Production,
        FedRAMP,
        Prod_FedRAMP = FedRAMP,
        /// <summary>The same environment as the web UI library spells it.</summary>
        Fedramp = FedRAMP,
        /// <summary>The same environment as the profile prompt (053) spells it.</summary>
        FederalCloud = FedRAMP,
        /// <summary>The federal cloud's staging environment.</summary>
        FedStaging,
    }
}
