// Stand-in for the viewer core library: the data-management service's reply for an account (hub).
namespace LightboxCore.DM
{
    public class Account
    {
        public AccountData Data { get; set; }
    }

    public class AccountData
    {
        public string Id { get; set; }
        public AccountAttributes Attributes { get; set; }
    }

    public class AccountAttributes
    {
        public string Name { get; set; }
        public string Region { get; set; }
    }
}
