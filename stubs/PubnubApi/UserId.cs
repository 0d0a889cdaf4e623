// Stand-in for the PubNub real-time messaging client (not served by the package registry here): the id a client is present under.
namespace PubnubApi
{
    public class UserId
    {
        private readonly string m_id;

        public UserId(string id) { m_id = id; }

        public override string ToString() => m_id;
    }
}
