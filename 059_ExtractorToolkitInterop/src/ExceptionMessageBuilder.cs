using System;
using System.Text;
using Autodesk.ExtractorUtility;


namespace ExtractorToolkitInterop
{
    // The exception message used by the JSON serializer
    // Add any data you want to transfer to JavaScript to this class.
    public class ExceptionReportMessage
    {
        /// <summary>
        /// Parameterless constructor so the JSON serializer can create and fill this message.
        /// </summary>
        public ExceptionReportMessage()  { }

        public string ExceptionMsg {
            get { return m_exceptionMsg; }
            set { m_exceptionMsg = value; }
        }

        private string m_exceptionMsg; // The error message for an exception
    }

    public class StackTraceHashCodeExceptionReportMessage : ExceptionReportMessage
    {
        public int StackTraceHashCode {
            get { return m_stackTraceHashCode; }
            set { m_stackTraceHashCode = value; }
        }

        private int m_stackTraceHashCode; // The stack trace's hash code
    }


    /// <summary>
    ///  Builds JSON report messages from exceptions
    /// </summary>
    public class ExceptionMessageBuilder
    {
        // We want to create the JSON string using a new class with the menber variables in the same order as the base class
        // so the string output will be in the correct order.
        public static string CreateMessage(string extraMessage, System.Exception exception, int stackTraceHashCode)
        {
            // A null exception yields an empty string, which MessageReporter.Report then ignores.
            if (exception == null)
                return string.Empty;

            var msgStrings = GetBaseStrings(extraMessage, exception);
            // The derived message type adds the hash after the base text, so the JSON keeps the
            // message field first.
            var message = new StackTraceHashCodeExceptionReportMessage();
            message.ExceptionMsg = msgStrings.ToString();
            message.StackTraceHashCode = stackTraceHashCode;
            return Autodesk.ExtractorUtility.JsonSerializer.Stringify(message);
        }


        public static string CreateMessage(string extraMessage, System.Exception exception)
        {
            if (exception == null)
                return string.Empty;

            var msgStrings = GetBaseStrings(extraMessage, exception);
            var message = new ExceptionReportMessage();
            message.ExceptionMsg = msgStrings.ToString();
            return Autodesk.ExtractorUtility.JsonSerializer.Stringify(message);
        }


        /// <summary>
        /// Private so the class is used only through its static methods.
        /// </summary>
        private ExceptionMessageBuilder()
        { }

        /// <summary>
        /// Builds lines in a fixed order: optional "ExtraMsg", then "Exception", then "StackTrace".
        /// A thrown-but-never-raised exception has a null StackTrace, giving just "StackTrace: ".
        /// </summary>
        private static StringBuilder GetBaseStrings(string extraMessage, System.Exception exception)
        {
            var msgStrings = new StringBuilder();

            // Null or empty extra text adds no line at all rather than an empty "ExtraMsg:" line.
            if (!string.IsNullOrEmpty(extraMessage))
                msgStrings.AppendLine("ExtraMsg: " + extraMessage);

            string exceptionMsg = "Exception: ";
            string exceptionStringentityName = exception.Message;
            msgStrings.AppendLine(exceptionMsg + exceptionStringentityName);

            string stackTraceMsg = "StackTrace: ";
            string stackTrace = exception.StackTrace;

            msgStrings.AppendLine(stackTraceMsg + stackTrace);
            return msgStrings;
        }
    }

}
