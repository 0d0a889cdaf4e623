using Autodesk.ExtractorUtility.Log;

namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// The convertor framework's side of a job: what the conversion reports goes to the translation service that
    /// hosts the worker, as a message on standard output.
    /// </summary>
    public class Convertor
    {
        public virtual void Send(Message message)
        {
            TranslationWorkerLogger.WriteLog(MessageFactory.ToJson(message));
        }
    }
}
