// Stand-in for the PubNub real-time messaging client (not served by the package registry here): what happened to a connection.
namespace PubnubApi
{
    public enum PNStatusCategory
    {
        PNUnknownCategory,
        PNAcknowledgmentCategory,
        PNConnectedCategory,
        PNReconnectedCategory,
        PNDisconnectedCategory,
        PNUnexpectedDisconnectCategory,
        PNTimeoutCategory,
        PNNetworkIssuesCategory,
        PNTLSConnectionFailedCategory
    }
}
