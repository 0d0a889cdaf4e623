/*
 * Writes one line per call to standard output, from a plain string, a progress message or a status
 * report. Each overload rejects null input with ArgumentNullException, and the string overload
 * also rejects empty or white-space text.
 */
using Autodesk.ExtractorUtility.Progress;

namespace Autodesk.ExtractorUtility.Log
{
    using System;
    using System.ServiceProcess;

    public static class TranslationWorkerLogger
    {
        public static void WriteLog(string message)
        {
            if (string.IsNullOrWhiteSpace(message))
            {
                throw new ArgumentNullException("message", "The message cannot be null, empty or contain only white-space characters");
            }

            Console.WriteLine(message);
        }

        public static void WriteLog(IProgressMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message", "The message must be set");
            }

            Console.WriteLine(message.GetTitle() + message.GetMessage());
        }

        public static void WriteLog(StatusReportMsg message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message", "The message must be set");
            }

            string retMsg;
            // The subclass is tested first because a ComplexFieldsStatusReportMsg is also a
            // StatusReportMsg, and its ComplexFieldProps take the place of FileProps. With a null
            // dictionary, either branch prints only the BDPMessageType, which defaults to an empty
            // string.
            if (message is ComplexFieldsStatusReportMsg complexFieldsStatusReportMsg)
            {
                retMsg = complexFieldsStatusReportMsg.BDPMessageType + complexFieldsStatusReportMsg.GetComplexFieldsMessage();
            }
            else
            {
                retMsg = message.BDPMessageType + message.GetFieldsMessage();
            }

            Console.WriteLine(retMsg);
        }
    }
}
