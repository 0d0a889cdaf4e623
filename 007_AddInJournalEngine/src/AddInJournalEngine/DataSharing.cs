namespace AddInJournalEngine {
    /// <summary>
    /// What the host shares with the journaling engine.
    /// </summary>
    public class DataSharing
{
/// <summary>
/// The folder of the journal the host plays back; null when the host is recording.
/// </summary>
public static string PlaybackPath => Autodesk.Revit.ApplicationServices.Journal.PlaybackFolder;
}
}
