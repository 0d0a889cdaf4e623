/*
 * Kinds of file dialog; IsFileDialog accepts any value except Not_FileDialog.
 */
namespace AddInJournalEngine {
    public enum FileDialogEnum : int
{
#region Fields
Not_FileDialog = 0,
OldStyle = 1,
Win7Open = 2,
Win7Save = 3,
#endregion
}
}
