namespace AddInManagerDB {
    /// <summary>
    /// Values shared by the Add-Ins Manager's pieces.
    /// </summary>
    public static class Constants {
        /// <summary>
        /// The load time of an Add-In whose loading was not timed, in milliseconds.
        /// </summary>
        public const int UnestimatedAddInLoadTime = -1;
    }
}
