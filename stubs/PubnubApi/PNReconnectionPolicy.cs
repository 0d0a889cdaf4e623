// Stand-in for the PubNub real-time messaging client (not served by the package registry here): how a client reconnects after it lost its connection.
namespace PubnubApi
{
    public enum PNReconnectionPolicy
    {
        NONE,
        LINEAR,
        EXPONENTIAL
    }
}
