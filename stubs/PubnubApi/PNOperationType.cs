// Stand-in for the PubNub real-time messaging client (not served by the package registry here): the operation a status is about.
namespace PubnubApi
{
    public enum PNOperationType
    {
        PNSubscribeOperation,
        PNUnsubscribeOperation,
        PNHeartbeatOperation,
        PNSetStateOperation,
        PNHereNowOperation
    }
}
