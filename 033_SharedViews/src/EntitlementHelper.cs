/*
 * Gives the user's subscription status: not signed in when the entitlement service rejects the
 * user, otherwise entitled only when a server exists and reports a cloud model entitlement.
 */
using Autodesk.Revit.DB;

namespace SharedViews
{
    /// <summary>Asks the host's entitlement service whether the signed-in user holds a subscription.</summary>
    internal static class EntitlementHelper
    {
        public static EntitlementStatus GetEntitlement()
        {
            if (!EntitlementExternalServiceUtils.ValidateUser())
            {
                return EntitlementStatus.NotSignedIn;
            }
            var server = EntitlementExternalServiceUtils.GetEntitlementExternalServer();
            // A missing server counts as not entitled.
            return server != null && server.HasCloudModelEntitlement(false)
                ? EntitlementStatus.EntitledSubscriptionUser : EntitlementStatus.NotEntitled;
        }
    }
}
