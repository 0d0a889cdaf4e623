namespace AddInManagerDB.Utilities {
    /// <summary>
    /// Possible themes of the dialog windows that used by the application.
    /// </summary>
    public enum Theme {
        /// <summary>
        /// The explicit zero makes Light the default value of an uninitialised Theme.
        /// </summary>
        Light = 0,
        Dark
    }
}
