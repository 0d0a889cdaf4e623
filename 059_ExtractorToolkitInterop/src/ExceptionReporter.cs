namespace ExtractorToolkitInterop
{
    /// <summary>
    /// Provides methods to report exceptions as text messages
    /// </summary>
    public class ExceptionReporter
    {
        /// <summary>
        /// Constructor
        /// </summary>
        private ExceptionReporter() { }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="rhs"></param>
        private ExceptionReporter(ExceptionReporter rhs) { }

        /// <summary>
        /// Writes exception message and stack trace to the output
        /// </summary>
        /// <param name="message"> An extra message about the Exception that you want to report </param>
        /// <param name="exception"> The Exception to extract messages from. If this is null, this function silently does nothing.</param>
        public static void Report(string message, System.Exception exception)
        {
            // A null exception is skipped here too, so no handler is called for it.
            if (exception != null)
            {
                // The text reaches only the handlers registered on MessageReporter; with none
                // registered it is dropped.
                MessageReporter.Report(ExceptionMessageBuilder.CreateMessage(message, exception));
            }
        }
    } // class ExceptionReporter
} // namespace
