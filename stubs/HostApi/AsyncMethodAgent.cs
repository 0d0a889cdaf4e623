// Stand-in for the host's API: the host's agent that builds the native reply objects of its cloud-collaboration calls.
using System;
using Autodesk.Revit.Proxy.C4R;

namespace Autodesk.Revit
{
    public static class AsyncMethodAgent
    {
        public static BimHubProxy C4R_BimHub_ctor4(string jsonApiData, string name, string id) => new BimHubProxy(jsonApiData, name, id);

        /// <summary>The response code is the public enum of the reply types, held by its number.</summary>
        public static BimResponseProxy C4R_BimResponse_ctor1(object responseCode) => new BimResponseProxy(Convert.ToInt32(responseCode));

        public static RevitRpcStatusResponseProxy C4R_RevitRpcStatusResponse_ctor3(int statusCode, string statusMessage, string wcfFault) =>
            new RevitRpcStatusResponseProxy(statusCode, statusMessage, wcfFault);

        /// <summary>The status is the public status reply, kept as it was handed in.</summary>
        public static RevitRpcReadAllPermissionsUpdatesResponseProxy C4R_RevitRpcReadAllPermissionsUpdatesResponse_ctor4(Guid permissionsIdentityGuid,
            int transactionId, string updates, object statusResponse) =>
            new RevitRpcReadAllPermissionsUpdatesResponseProxy(permissionsIdentityGuid, transactionId, updates, statusResponse);
    }
}
