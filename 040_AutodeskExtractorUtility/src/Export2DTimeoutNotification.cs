namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// Message encapsulates the 2D View export timeout notification
    /// </summary>
    public class Export2DTimeoutNotification : Message
    {
        /// <summary>
        /// Initializes a new instance of the Export2DTimeoutNotification.
        /// </summary>
        public Export2DTimeoutNotification()
        { }
    }
}
