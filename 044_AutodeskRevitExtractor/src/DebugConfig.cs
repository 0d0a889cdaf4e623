namespace Autodesk.RevitExtractor
{
    public static class DebugConfig
    {
        /// <summary>
        /// The clients stay alive after the conversion (-debugclient).
        /// </summary>
        public static bool DebugClient { get; set; }
    }
}
