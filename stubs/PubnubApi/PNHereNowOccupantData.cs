// Stand-in for the PubNub real-time messaging client (not served by the package registry here): one client present on a channel, with the state it shows.
namespace PubnubApi
{
    public class PNHereNowOccupantData
    {
        public string Uuid { get; set; }
        /// <summary>A Dictionary&lt;string, object&gt;, or null when the client set none or it was not asked for.</summary>
        public object State { get; set; }
    }
}
