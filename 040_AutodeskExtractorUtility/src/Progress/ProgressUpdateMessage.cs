using System.Collections.Generic;

namespace Autodesk.ExtractorUtility.Progress
{
    /// <summary>
    /// Provide Simple object to report progress to DM API service
    /// </summary>
    public class ProgressUpdateMessage : IProgressMessage
    {
        public ProgressUpdateMessage()
        {
            GuidProgressMap = new Dictionary<string, string>();
        }

        /// <summary>
        /// Builds a JSON object of string values. Example: {g1: 50} gives {"g1": "50"}, and an
        /// empty map gives "{}". Keys and values go in as is, with no backslash doubling.
        /// </summary>
        public string GetMessage()
        {
            // Convert the dictionary data to a JS formatted string
            string mMessage = "{";
            int noOfProps = GuidProgressMap.Count;
            int countDown = noOfProps - 1;
            int i = -1;
            foreach (var kvp in GuidProgressMap)
            {
                string key = kvp.Key;
                string value = kvp.Value;
                mMessage += ("\"" + key + "\": \"" + value + "\"");
                // i starts at -1 and is raised before the check, so no comma follows the last
                // entry.
                ++i;
                if (i != countDown)
                {
                    mMessage += ", ";
                }
            }
            mMessage += "}";

            return mMessage;
        }

        public string GetTitle()
        {
            return "[[progress]]:";
        }

        /// <summary>
        /// Set guid:progress value
        /// </summary>
        public Dictionary<string, string> GuidProgressMap {get; set;}

    
    }
}
