using Autodesk.ExtractorUtility;

namespace Autodesk.RevitExtractor
{
    /// <summary>
    /// Takes the messages that the extractor clients report.
    /// </summary>
    public interface IMessageReceiver
    {
        void Receive(Message msg);
    }
}
