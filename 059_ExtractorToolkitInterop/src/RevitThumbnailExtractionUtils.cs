namespace ExtractorToolkitInterop
{
    /// <summary>
    /// Provides utilities for preparing thumbnail extraction
    /// </summary>
    public class RevitThumbnailExtractionUtils
    {
        /// <summary>
        /// Holds no state; the constructor does nothing.
        /// </summary>
        public RevitThumbnailExtractionUtils() { }
    } // class
}
