// Stand-in for the PubNub real-time messaging client (not served by the package registry here): a message published on a channel.
namespace PubnubApi
{
    public class PNMessageResult<T>
    {
        public T Message { get; set; }
        public string Channel { get; set; }
    }
}
