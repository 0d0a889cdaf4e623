// Stand-in for the PubNub real-time messaging client (not served by the package registry here): the state a client now shows on some channels.
namespace PubnubApi
{
    public class PNSetStateResult
    {
    }
}
