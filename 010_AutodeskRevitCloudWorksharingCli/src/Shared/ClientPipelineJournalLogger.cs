/*
 * Adapts the Microsoft.Extensions.Logging ILogger interface to the host application's journal.
 * Every Log call becomes one time-stamped journal comment, whatever its level or event id.
 */
using Autodesk.Revit.ApplicationServices;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;

namespace Autodesk.Revit.CloudWorksharing.Clients.Shared
{
    public class ClientPipelineJournalLogger : ILogger
    {
        private readonly ControlledApplication _controlledApplication;

        public ClientPipelineJournalLogger(ControlledApplication controlledApplication)
        {
            _controlledApplication = controlledApplication;
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            string message;
            // With a formatter, its output is used as is, and the exception appears only if the
            // formatter includes it. Without one, the state is serialized to JSON and the
            // exception message is appended on its own line.
            if (formatter != null)
            {
                message = formatter(state, exception);
            }
            else
            {
                message = JsonConvert.SerializeObject(state);
                if (exception != null)
                    message += "\n" + exception.Message + "\n";
            }
            _controlledApplication.WriteJournalComment(message, addTimeStamp: true);
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            return true; // enable all log levels
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            // Returns null rather than a disposable object, so scope state is never recorded.
            return default; // empty scope
        }
    }
}
