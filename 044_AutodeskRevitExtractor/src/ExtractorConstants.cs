namespace Autodesk.RevitExtractor
{
    public static class ExtractorConstants
    {
        public const string ExtractorClientName = "RevitExtractor_Client";
        public const string ExtractorClientFullName = ExtractorClientName + ".exe";

        /// <summary>
        /// Where a model's central model lives, as the upper-cased start of its central path names it.
        /// </summary>
        public const string A360Path = "A360://";
        public const string BIM360Path = "BIM 360://";
        public const string ACCPath = "AUTODESK DOCS://";
        public const string OtherPath = "Other";
    }
}
