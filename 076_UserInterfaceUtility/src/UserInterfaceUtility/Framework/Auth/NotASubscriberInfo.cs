/*
 * Plain data for the not-a-subscriber window; IsContextualHelp picks whether HelpLink opens as
 * contextual help or as a shell-opened link.
 */
namespace UserInterfaceUtility.Framework.Auth
{
    public class NotASubscriberInfo
    {
        public NotASubscriberInfo()
        {
            IsContextualHelp = false;
        }
        public bool IsContextualHelp { get; set; }
        public string Title { get; set; }
        public string SubscriptionContent { get; set; }
        public string SubscriptionMessage { get; set; }
        public string HelpLink { get; set; }
        public string HelpText { get; set; }
    }
}
