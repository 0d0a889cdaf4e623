/*
 * A progress message whose body is this object serialized to JSON, so path appears as its only
 * field.
 */
using Newtonsoft.Json;

namespace Autodesk.ExtractorUtility.Progress
{
    public class InitialBubbleReadyMessage : IProgressMessage
    {

        public string path
        {
            get;
            set;
        }

        public string GetMessage()
        {
            return JsonSerializer.Stringify(this);
        }

        public string GetTitle()
        {
            return "[[initial-bubble-ready]]:";
        }
    }
}
