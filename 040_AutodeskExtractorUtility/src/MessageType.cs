namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// Client send message type from routing
    /// </summary>
    public static class MessageType
    {
        /// <summary>
        /// Nothing, this is default value
        /// </summary>
        public const string None = "";

        /// <summary>
        /// Extractor Metric Information - sent from worker/converter to DM
        /// </summary>
        public const string EXTRACTORMETRIC = "[[extractor-metrics]]:";

        /// <summary>
        /// Plain text, unlike EXTRACTORMETRIC, which uses the [[...]]: title form.
        /// </summary>
        public const string VIEWABLEID = "viewable id";
    }
}
