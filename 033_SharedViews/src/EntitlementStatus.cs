namespace SharedViews
{
    /// <summary>The user's entitlement as the panel's page reads it (its number is handed to the page).</summary>
    public enum EntitlementStatus
    {
        NotSignedIn = 0,
        NotEntitled = 1,
        EntitledSubscriptionUser = 2
    }
}
