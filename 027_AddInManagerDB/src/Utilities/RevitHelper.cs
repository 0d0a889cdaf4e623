namespace AddInManagerDB.Utilities {
    /// <summary>
    /// What the Add-Ins Manager knows of the running host.
    /// </summary>
    public static class RevitHelper {
        /// <summary>
        /// The folder of the journal being played back; null when none is.
        /// </summary>
        public static string JournalPlaybackDirectory { get; set; }
    }
}
