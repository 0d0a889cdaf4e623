namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// Define status constant
    /// </summary>
    public static class ConvertorStatus
    {
        /// <summary>
        /// Get Ready status
        /// </summary>
        public const string READY = "READY";
        /// <summary>
        /// Begin convertor framework to process model
        /// </summary>
        public const string STARTED = "STARTED";
        /// <summary>
        /// Intermedia status
        /// </summary>
        public const string WORKING = "WORKING";
        /// <summary>
        /// Notify model will be closed by client.
        /// </summary>
        public const string CLOSING_RVT = "CLOSING_RVT";
        /// <summary>
        /// Final status, convertor work completed.
        /// </summary>
        public const string COMPLETED = "COMPLETED";
        /// <summary>
        /// Error status will be notifiy when something wrong happens
        /// </summary>
        public const string ERROR = "ERROR";
        /// <summary>
        /// Notify some file part complete from convertor, client should copy it to the specify folder
        /// normally outPath property from no submit job message from client 
        /// </summary>
        public const string PART_COMPLETE = "PART_COMPLETE";
        /// <summary>
        /// Notify timeout process need to killed by client.
        /// </summary>
        public const string TIMEOUT = "TIMEOUT";
    }
}
