// Stand-in for the PubNub real-time messaging client (not served by the package registry here): what went wrong, when a status is an error.
namespace PubnubApi
{
    public class PNErrorData
    {
        public PNErrorData(string information) { Information = information; }

        public string Information { get; }
    }
}
