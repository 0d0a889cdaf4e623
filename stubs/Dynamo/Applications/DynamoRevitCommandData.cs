// Stand-in for the visual programming engine's host application: what starting the engine is handed.
using System.Collections.Generic;
using Autodesk.Revit.UI;

namespace Dynamo.Applications
{
    public class DynamoRevitCommandData
    {
        public UIApplication Application { get; set; }
        public IDictionary<string, string> JournalData { get; set; }
    }
}
