namespace Autodesk.ExtractorUtility
{
    using System.Collections.Generic;

    /// <summary>
    /// Generate message instance for communication
    /// Provide message for convertor to handshake
    /// between convertor framework and translation service
    /// </summary>
    public static class MessageFactory
    {
        /// <summary>
        /// A command wrapper class
        /// </summary>
        internal class Command
        {
            /// <summary>
            /// Gets or sets the request to process model
            /// </summary>
            public SubmitJobMsg SubmitJobMsg { get; set; }

            /// <summary>
            /// Request for status, used for polling.
            /// </summary>
            public StatusRequestMsg StatusRequestMsg { get; set; }

            /// <summary>
            /// Generate message, notify status update from convertor framework.
            /// </summary>
            public StatusReportMsg StatusReportMsg { get; set; }

            /// <summary>
            /// Each property name must equal the class name of its message. ToJson uses the runtime
            /// type name as the only JSON key, and FromJson finds the message only through a
            /// property with that name.
            /// </summary>
            public StackTraceHashCodeStatusReportMsg StackTraceHashCodeStatusReportMsg { get; set; }

            /// <summary>
            /// Contains viewable ids for all the 3D views. This should be reported to EXG
            /// for persisting in SQL.
            /// </summary>
            public ViewableIdMsg ViewableIdMsg { get; set; }

            /// <summary>
            /// Message for notifying 2d export timeout.
            /// </summary>
            public Export2DTimeoutNotification Export2DTimeoutNotification { get; set; }

            /// <summary>
            /// Message for broadcasting 2d export failed
            /// </summary>
            public Export2DFailedNotification Export2DFailedNotification { get; set; }

            /// <summary>
            /// Message encapsulate BubbleNode parameters detected by convertor framework.
            /// </summary>
            public ComplexFieldsStatusReportMsg ComplexFieldsStatusReportMsg { get; set; }

            /// <summary>
            /// Generate message, DB ObjectIDs.
            /// </summary>
            public DBTaskObjectIDsMsg DBTaskObjectIDsMsg { get; set; }

            /// <summary>
            /// Generate message, AECDM Log message away from Process.
            /// </summary>
            public AECDMStatusReportMsg AECDMStatusReportMsg { get; set; }
        }

        /// <summary>
        /// Gets or sets the type of the client, it's used by the Convertor class internally. 
        /// </summary>
        public static int? ClientType { get; set; }

        /// <summary>
        /// Generate object from json string
        /// Normally http receive handler use this
        /// to generate UFOx messge from message body
        /// </summary>
        /// <param name="json">Serialization content of UFOx message object</param>
        /// <returns>UFOx message</returns>
        public static Message FromJson(string json)
        {
            // Expects the one-key envelope that ToJson writes. Example:
            // {"StatusRequestMsg":{"ClientType":2}} fills only StatusRequestMsg, and that object
            // is returned.
            Command cmd = JsonSerializer.Parse<Command>(json);
            // The first non-null property in this order wins. Order matters only when the JSON
            // carries more than one key.
            if (cmd.SubmitJobMsg != null)
            {
                return cmd.SubmitJobMsg;
            }

            if (cmd.StatusRequestMsg != null)
            {
                return cmd.StatusRequestMsg;
            }

            if (cmd.StatusReportMsg != null)
            {
                return cmd.StatusReportMsg;
            }

            // The StatusReportMsg subclasses travel under their own names. They come back here as
            // the subclass, not as a plain StatusReportMsg.
            if (cmd.StackTraceHashCodeStatusReportMsg != null)
            {
                return cmd.StackTraceHashCodeStatusReportMsg;
            }

            if (cmd.ViewableIdMsg != null)
            {
                return cmd.ViewableIdMsg;
            }

            if (cmd.Export2DTimeoutNotification != null)
            {
                return cmd.Export2DTimeoutNotification;
            }

            if (cmd.Export2DFailedNotification != null)
            {
                return cmd.Export2DFailedNotification;
            }


            if (cmd.DBTaskObjectIDsMsg != null)
            {
                return cmd.DBTaskObjectIDsMsg;
            }

            if (cmd.ComplexFieldsStatusReportMsg != null)
            {
                return cmd.ComplexFieldsStatusReportMsg;
            }

            if (cmd.AECDMStatusReportMsg != null)
            {
                return cmd.AECDMStatusReportMsg;
            }

            // A key that matches no property, such as a new message type with no property on
            // Command, gives null rather than an error.
            return null;
        }

        /// <summary>
        /// Serialize UFOx message to json string
        /// </summary>
        /// <param name="msg">UFOx message object</param>
        /// <returns>Serialized string of UFOx message</returns>
        public static string ToJson(Message msg)
        {
            // Fills the caller's message object in place. A ClientType the message already has is
            // never overwritten.
            if (msg.ClientType == null)
            {
                // If the static ClientType is also null, the message is serialized with
                // "ClientType":null.
                msg.ClientType = ClientType;
            }

            // The runtime type name is the key. A subclass is therefore written under its own
            // name, not as Message.
            Dictionary<string, Message> cmd = new Dictionary<string, Message>()
            {
                { msg.GetType().Name, msg }
            };

            return JsonSerializer.Stringify(cmd);
        }

        /// <summary>
        /// Generate status message generated by the convertor with error message
        /// </summary>
        /// <param name="message">Error message
        /// Normally the following messages. These error messages are specified by LMV team for AIP to process correctly.
        /// "Ufoex took too long to process your file, and aborted, please try again"
        /// "Ufoex could not fit the scene in memory"
        /// "An unexpected expection happened please contact the team"
        /// "The convertor cannot spin up quickly enough. Please try again later</param>
        /// <param name="errorCodes">Error code</param>
        /// <returns>Status report message</returns>
        public static StatusReportMsg Error(string message, ErrorCodes errorCodes)
        {
            // Same value as the StatusReportMsg constructor default.
            const int Progress = -1;
            // An empty dictionary rather than null, so the string indexer and GetFieldsMessage
            // work on error reports.
            var fileProps = new Dictionary<string, string>();

            return new StatusReportMsg
            {
                ErrorCode = errorCodes,
                Code = ConvertorStatus.ERROR,
                Message = message,
                Progress = Progress,
                FileProps = fileProps
            };
        }

        /// <summary>
        /// Sends the exception text and stack trace. StackTrace is null for an exception that was
        /// created but never thrown.
        /// </summary>
        public static StatusReportMsg Error(System.Exception exception, ErrorCodes errorCodes)
        {
            const int Progress = -1;
            var fileProps = new Dictionary<string, string>();

            return new StatusReportMsg
            {
                ErrorCode = errorCodes,
                Code = ConvertorStatus.ERROR,
                Message = exception.Message,
                Progress = Progress,
                FileProps = fileProps,
                StackTrace = exception.StackTrace
            };
        }

        /// <summary>
        /// Like Error(exception, ...) but as the subclass, so the StackTraceHashCode field is also
        /// serialized.
        /// </summary>
        public static StackTraceHashCodeStatusReportMsg ErrorWithStackTraceHashCode(System.Exception exception, ErrorCodes errorCodes)
        {
            const int Progress = -1;
            var fileProps = new Dictionary<string, string>();

            return new StackTraceHashCodeStatusReportMsg
            {
                ErrorCode = errorCodes,
                Code = ConvertorStatus.ERROR,
                Message = exception.Message,
                Progress = Progress,
                FileProps = fileProps,
                StackTrace = exception.StackTrace,
                StackTraceHashCode = ExceptionExtensions.GetStackTraceHashCode(exception)
            };
        }


        /// <summary>
        /// Generate status message generated by convertor with complete part, and file copied to the specify outpath
        /// </summary>
        /// <param name="fileName">Complete File Path with file name</param>
        /// <param name="fileProperties">Properties for output file</param>
        /// <returns>Status report message</returns>
        public static StatusReportMsg PartComplete(string fileName, Dictionary<string, string> fileProperties)
        {
            const int Progress = -1;
            // fileProperties is stored by reference. Later changes by the caller show up when the
            // message is serialized.
            return new StatusReportMsg
            {
                Code = ConvertorStatus.PART_COMPLETE,
                Message = ConvertorStatus.PART_COMPLETE,
                Progress = Progress,
                FilePath = fileName,
                FileProps = fileProperties
            };
        }

        /// <summary>
        /// Generate completed status message generated by the convertor
        /// </summary>
        /// <returns>Status report</returns>
        public static StatusReportMsg Completed()
        {
            const int Progress = -1;
            // FileProps stays null here and in ClosingModel. The string indexer must not be used
            // on these messages, and GetFieldsMessage returns an empty string.
            return new StatusReportMsg
            {
                Code = ConvertorStatus.COMPLETED,
                Message = ConvertorStatus.COMPLETED,
                Progress = Progress
            };
        }

        /// <summary>
        /// Generate closing model status message generated by the convertor.
        /// </summary>
        /// <returns>Status report</returns>
        public static StatusReportMsg ClosingModel()
        {
            const int Progress = -1;
            return new StatusReportMsg
            {
                Code = ConvertorStatus.CLOSING_RVT,
                Message = ConvertorStatus.CLOSING_RVT,
                Progress = Progress
            };
        }
    }
}
