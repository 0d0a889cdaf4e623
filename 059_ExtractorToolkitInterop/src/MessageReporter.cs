using log4net;
namespace ExtractorToolkitInterop
{
    /// <summary>
    /// This callback is to allowing other code modules to intercept and handle messages
    /// instead of printing them out.
    /// </summary>
    public delegate void MessageReporterDelegate(string message);

    public class MessageReporter
    {
        /// <summary>
        /// Logger for this class.
        /// </summary>
        private static readonly ILog msLog = LogManager.GetLogger(typeof(MessageReporter));
        /// <summary>
        /// Static event: handlers stay subscribed for the process lifetime unless removed.
        /// </summary>
        public static event MessageReporterDelegate MessageReported;

        /// <summary>
        /// Passes the message to the registered handlers.
        /// </summary>
        public static void Report(string message)
        {
            // Null or empty messages are dropped. With no subscribers, the null-conditional call
            // does nothing.
            if (!string.IsNullOrEmpty(message))
                MessageReported?.Invoke(message);
        }

        #region SingletonImplementation
        /// <summary>
        /// Constructor
        /// </summary>
        private MessageReporter() { }

        /// <summary>
        /// Copy constructor
        /// </summary>
        private MessageReporter(MessageReporter rhs) { }
        #endregion
    } // class
}
