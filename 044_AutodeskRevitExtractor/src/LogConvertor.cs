using Autodesk.ExtractorUtility;
using Autodesk.ExtractorUtility.Log;
using log4net;

namespace Autodesk.RevitExtractor
{
    /// <summary>
    /// The convertor of a local run: what the clients report is logged and handed to the receiver (the document
    /// structure); status reports meant for the translation service's metrics go to standard output.
    /// </summary>
    public class LogConvertor : Convertor
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(LogConvertor));
        private readonly IMessageReceiver m_receiver;

        public LogConvertor(IMessageReceiver receiver)
        {
            m_receiver = receiver;
        }

        public override void Send(Message message)
        {
            Log.Debug(MessageFactory.ToJson(message));
            if (message is StatusReportMsg status && status.IsCollecToBDP)
            {
                TranslationWorkerLogger.WriteLog(status);
            }
            m_receiver?.Receive(message);
        }
    }
}
