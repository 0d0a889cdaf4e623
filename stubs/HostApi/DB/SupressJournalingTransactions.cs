// Stand-in for the host's API: pauses the journaling of transactions while an add-in runs work in the background.
namespace Autodesk.Revit.DB
{
    public static class SupressJournalingTransactions
    {
        /// <summary>Stand-in plumbing: whether transactions are journaled now.</summary>
        public static bool IsJournaling { get; private set; } = true;

        public static void StopJournaling() => IsJournaling = false;

        public static void ResumeJournaling() => IsJournaling = true;
    }
}
