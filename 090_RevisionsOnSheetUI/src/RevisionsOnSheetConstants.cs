namespace RevisionsOnSheetUI
{
    /// <summary>
    /// Fixed texts of the revisions-on-sheet UI that are not shown to the user.
    /// </summary>
    public static class RevisionsOnSheetConstants
    {
        /// <summary>Written to the debug output when a tooltip closes before its help line shows.</summary>
        public const string TOOLTIP_CANCELED = "Revisions on sheet: tooltip help line canceled"; // do not localize
    }
}
