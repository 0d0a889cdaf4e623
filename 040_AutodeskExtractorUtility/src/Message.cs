namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// Basic Message.
    /// </summary>
    public class Message
    {
        /// <summary>
        /// Gets or sets the type of the client, leveraging to decide whether support formats or not.
        /// E.G. 
        /// ZERO for forge2. 
        /// ONE for forge3. 
        /// TWO for forge service.
        ///
        /// Note: for forge3 faked xamarin iOS type will be translated from TWO for compatibility.
        /// </summary>
        public int? ClientType { get; set; }
    }
}
