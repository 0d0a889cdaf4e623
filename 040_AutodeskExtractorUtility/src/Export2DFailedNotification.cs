namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// Message encapsulates the 2D View export failed notification
    /// </summary>
    public class Export2DFailedNotification : Message
    {
        /// <summary>
        /// Initializes a new instance of the Export2DFailedNotification.
        /// </summary>
        public Export2DFailedNotification()
        { }
    }
}
