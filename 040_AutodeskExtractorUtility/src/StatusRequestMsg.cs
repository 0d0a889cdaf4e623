namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// Message request status, usually from DM with fire-wall port is opened only in one way.
    /// </summary>
    public class StatusRequestMsg : Message
    {
        /// <summary>
        /// Initializes a new instance of the StatusRequestMsg class.
        /// </summary>
        public StatusRequestMsg()
        {
        }
    }
}
