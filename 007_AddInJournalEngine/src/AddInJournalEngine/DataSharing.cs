namespace AddInJournalEngine {
    /// <summary>
    /// Declares no members, so it carries no state or behavior of its own.
    /// </summary>
    public class DataSharing
{
}
}
