namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// Determines what, if any, type of instance property database needs to be created.
    /// </summary>
    public enum PropertyDbStorageType
    {
        /// <summary>
        /// Don't create any property storage.
        /// </summary>
        None = 0,

        /// <summary>
        /// Create an instance property database as a Sqlite database.
        /// </summary>
        Sqlite = 1,

        /// <summary>
        /// Create an instance property database as an Asset Instance Metadata database.
        /// </summary>
        AIM = 2
    }
}
