/*
 * Tests the logging handler: each call is logged once, at Debug on success or at Error on failure.
 * On failure the exception is passed on unchanged. The logger category comes from the context's
 * calling type, or from the handler's own type when none is set. The recording factory captures
 * each log call's category, level, event dictionary, exception and the scope dictionary active at
 * that moment, so tests can inspect what the handler built.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Autodesk.Http.Logging;
using Autodesk.Http.Pipeline;
using Autodesk.Logging;
using Microsoft.Extensions.Logging;
using Xunit;

namespace Tests
{
    public class AutodeskHttpLoggingTests
    {
        internal class Entry
        {
            public string Category;
            public LogLevel Level;
            public Dictionary<string, object> Event;
            public Exception Exception;
            public Dictionary<string, object> Scope;
        }

        /// <summary>Keeps what the handler logs: each entry with its logger's category and the scope it was logged in.</summary>
        internal class RecordingLoggerFactory : ILoggerFactory
        {
            public readonly List<Entry> Entries = new List<Entry>();

            public ILogger CreateLogger(string categoryName) => new Logger(this, categoryName);
            public void AddProvider(ILoggerProvider provider) { }
            public void Dispose() { }

            /// <summary>
            /// Each logger holds one scope at a time. Disposing the returned handle clears it, so
            /// an entry carries a scope only if it was logged inside one.
            /// </summary>
            private class Logger : ILogger, IDisposable
            {
                private readonly RecordingLoggerFactory m_factory;
                private readonly string m_category;
                private Dictionary<string, object> m_scope;

                public Logger(RecordingLoggerFactory factory, string category) { m_factory = factory; m_category = category; }

                /// <summary>
                /// A state that is not a string-to-object dictionary is recorded as a null scope.
                /// </summary>
                public IDisposable BeginScope<TState>(TState state) { m_scope = state as Dictionary<string, object>; return this; }
                public void Dispose() => m_scope = null;
                public bool IsEnabled(LogLevel logLevel) => true;

                /// <summary>
                /// Every logger writes to its factory's shared list, so entries from all categories
                /// appear in call order.
                /// </summary>
                public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter) =>
                    m_factory.Entries.Add(new Entry { Category = m_category, Level = logLevel, Event = state as Dictionary<string, object>, Exception = exception, Scope = m_scope });
            }
        }

        internal static RestClientPipeline Pipeline(RestTestServer server, RecordingLoggerFactory loggers)
        {
            var pipeline = new RestClientPipeline(server);
            pipeline.AddHandlerLast(new LoggingHandler(loggers));
            return pipeline;
        }

        [Fact]
        public async Task EachCallIsLoggedWithItsRequestResponseAndDuration()
        {
            var loggers = new RecordingLoggerFactory();
            var context = RestTestServer.Call("/items/7");
            // The calling type becomes the logger's category.
            context.RuntimeContext.CallingType = typeof(AutodeskHttpLoggingTests);
            // The server waits 30 ms. The assertion below accepts 25 ms or more to allow for timer
            // granularity.
            await Pipeline(new RestTestServer { DelayMilliseconds = 30 }, loggers).SendAsync(context);

            var entry = Assert.Single(loggers.Entries);
            Assert.Equal(typeof(AutodeskHttpLoggingTests).FullName, entry.Category);
            Assert.Equal(LogLevel.Debug, entry.Level);
            Assert.Equal(HttpMethod.Get, entry.Event[DefaultEventBuilder.RequestMethod]);
            Assert.Equal(new Uri("http://localhost/items/7"), entry.Event[DefaultEventBuilder.RequestUrl]);
            Assert.Equal(HttpStatusCode.OK, entry.Event[DefaultEventBuilder.ResponseCode]);
            Assert.Equal("\"v1\"", ((System.Net.Http.Headers.HttpResponseHeaders)entry.Event[DefaultEventBuilder.ResponseHeaders]).ETag.Tag);
            // The duration is stored as a long under the "RequestDuration" key.
            Assert.True((long)entry.Event["RequestDuration"] >= 25);
            Assert.IsType<DateTime>(entry.Scope[DefaultContextBuilder.ServerTime]);
        }

        [Fact]
        public async Task AFailedCallIsLoggedAsAnErrorAndItsExceptionPassesOnUnchanged()
        {
            var loggers = new RecordingLoggerFactory();
            var context = RestTestServer.Call("/items/7");
            // Refuse makes the call fail with an HttpRequestException, which the handler must
            // rethrow.
            var thrown = await Assert.ThrowsAsync<HttpRequestException>(() => Pipeline(new RestTestServer { Refuse = true }, loggers).SendAsync(context));

            var entry = Assert.Single(loggers.Entries);
            // No calling type: the handler's own type names the logger.
            Assert.Equal(typeof(LoggingHandler).FullName, entry.Category);
            Assert.Equal(LogLevel.Error, entry.Level);
            Assert.Same(thrown, entry.Exception);
            // No response was received, so the response code is null.
            Assert.Null(entry.Event[DefaultEventBuilder.ResponseCode]);
            // The scope is still recorded, so the failure is logged inside the handler's scope.
            Assert.NotNull(entry.Scope);
        }
    }
}
