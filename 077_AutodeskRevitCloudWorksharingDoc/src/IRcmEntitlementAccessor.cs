using System.Threading.Tasks;

namespace Autodesk.Revit.CloudWorksharing.DocumentManagement
{
    /// <summary>
    /// Interface that Revit Cloud Worksharing management service can implement to enable RCM entitlement checks.
    /// </summary>
    public interface IRcmEntitlementAccessor
    {
        /// <summary>
        /// Asynchronously retrieves entitlements for the signed in user.
        /// </summary>
        /// <returns>The user's entitlements.</returns>
        Task<Entitlements> GetEntitlementsAsync();
    }
}
