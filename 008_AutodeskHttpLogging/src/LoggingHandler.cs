using System;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Extensions;
using Autodesk.Http.Pipeline;
using Autodesk.Logging;
using Microsoft.Extensions.Logging;

namespace Autodesk.Http.Logging
{
    /// <summary>
    /// A simple and extensible logging handler for rest client middlewares.
    /// </summary>
    public class LoggingHandler : RestClientPipelineDelegatingHandler
    {
        readonly ILoggerFactory _loggerFactory;
        readonly IContextBuilder _contextBuilder;
        readonly IEventBuilder _eventBuilder;

        /// <summary>
        /// Initialize a new instance of <see cref="LoggingHandler"/>.
        /// </summary>
        /// <param name="loggerFactory">The logger factory used to emit log events from the handler.</param>
        /// <param name="contextBuilder">The logging context builder used to create log context objects.</param>
        /// <param name="eventBuilder">The logging event builder used to create log event objects.</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown when the <paramref name="loggerFactory"/> is null.
        /// Thrown when the <paramref name="contextBuilder"/> is null.
        /// Thrown when the <paramref name="eventBuilder"/> is null.
        /// </exception>
        public LoggingHandler(
            ILoggerFactory loggerFactory,
            IContextBuilder contextBuilder,
            IEventBuilder eventBuilder)
        {
            Check.IsNotNull(loggerFactory, nameof(loggerFactory));
            Check.IsNotNull(contextBuilder, nameof(contextBuilder));
            Check.IsNotNull(eventBuilder, nameof(eventBuilder));

            _loggerFactory = loggerFactory;
            _contextBuilder = contextBuilder;
            _eventBuilder = eventBuilder;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="LoggingHandler"/>.
        /// </summary>
        /// <param name="loggerFactory">The logger used to emit log events from the handler.</param>
        /// <exception cref="ArgumentNullException">Thrown when the <paramref name="loggerFactory"/> is null.</exception>
        public LoggingHandler(ILoggerFactory loggerFactory)
            : this(loggerFactory, new DefaultContextBuilder(), new DefaultEventBuilder())
        {
        }
        
        /// <inheritdoc />
        public override async Task InvokeAsync(IRestClientContext context, CancellationToken cancellationToken)
        {
            var stopwatch = Stopwatch.StartNew();
            // Falls back to this handler's type as the logger category when the context or its
            // runtime context is null.
            var callingType = context?.RuntimeContext?.CallingType ?? typeof(LoggingHandler);
            var logger = _loggerFactory.CreateLogger(callingType);
            // The context may be null here, so the builder must accept a null context.
            var loggingContext = _contextBuilder.BuildContext(context);

            // Stays null on success. The finally block reads it to choose between the error and
            // debug entries.
            ExceptionDispatchInfo caughtException = null;
            // Both the request and the final log entry run inside this scope, so the entry carries
            // the request context.
            using (logger.BeginScope(loggingContext))
            {
                try
                {
                    await base.InvokeAsync(context, cancellationToken).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    caughtException = ExceptionDispatchInfo.Capture(ex);
                    // Rethrowing through the captured info keeps the original stack trace. The
                    // finally block still runs and logs before the exception leaves this method,
                    // so failures are logged and then passed on unchanged.
                    caughtException.Throw();
                }
                finally
                {
                    // The elapsed time covers the rest of the pipeline and the logger and context
                    // setup above. The watch is stopped before the event is built so that building
                    // it is not counted.
                    stopwatch.Stop();
                    var logEvent = _eventBuilder.BuildEvent(context, stopwatch.ElapsedMilliseconds);
                    if (caughtException != null)
                    {
                        // The event object is the log state. The exception goes in separately so
                        // the logger can record it.
                        logger.Log(LogLevel.Error, default(EventId), logEvent, caughtException.SourceException, null);
                    }
                    else
                    {
                        logger.Log(LogLevel.Debug, default(EventId), logEvent, null, null);
                    }
                }
            }
        }
    }
}
