namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// Message encapsulates the DDS items of the input model
    /// </summary>
    public class DBTaskObjectIDsMsg : Message
    {
        /// <summary>
        /// Initializes a new instance of the DBTaskObjectIDsMsg.
        /// </summary>
        public DBTaskObjectIDsMsg()
        {
            // A message built without an argument reports not ready.
            this.ready = false;
        }

        /// <summary>
        /// Initializes a new instance of the DBTaskObjectIDsMsg.
        /// </summary>
        public DBTaskObjectIDsMsg(bool ready)
        {
            this.ready = ready;
        }

        /// <summary>
        /// The lower-case name is the JSON key "ready". Renaming it changes the wire format.
        /// </summary>
        public bool ready { get; set; }
    }
}
