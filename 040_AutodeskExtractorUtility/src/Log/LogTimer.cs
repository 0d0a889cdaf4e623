using System;

namespace Autodesk.ExtractorUtility.Log
{
    using ILog = log4net.ILog;

    /// <summary>
    /// A timer with its event as part log message when stopping, created by calling
    /// <code>using(new LogTimer(message)) { /* A timed job */ }</code>
    /// </summary>
    public sealed class LogTimer : IDisposable
    {
        /// <summary>
        /// Creates a new log timer with message as timed event description.
        /// </summary>
        /// <param name="message">Timer event.</param>
        public LogTimer(string message)
        {
            _message = message;
            // Timing starts at construction. Create the timer at the start of the using block.
            _start = DateTime.UtcNow;
        }

        /// <summary>
        /// Dispose the timer and write timed elapsed on stop.
        /// </summary>
        public void Dispose()
        {
            // Logs at Info level. Example: ">> Export: 00:00:02.1234567". Each Dispose call logs
            // again.
            Log.Info($">> {_message}: {DateTime.UtcNow - _start}");
        }

        /// <summary>
        /// One logger shared by all LogTimer instances.
        /// </summary>
        private static readonly ILog Log = log4net.LogManager.GetLogger(typeof(LogTimer));

        /// <summary>
        /// Timer message
        /// </summary>
        private readonly string _message;

        /// <summary>
        /// Timer starting time.
        /// </summary>
        private readonly DateTime _start;
    }
}
