/*
 * Declares a logging sink that receives one message string per call.
 */
using Newtonsoft.Json;

namespace Autodesk.RevitExtractor.Data
{
    public interface ISplunkLogger
    {
        void Log(string message);
    }
}
