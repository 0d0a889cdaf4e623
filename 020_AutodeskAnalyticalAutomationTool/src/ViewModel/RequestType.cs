/*
 * Lists the request kinds, from loading the Dynamo player to highlighting elements.
 */
namespace Autodesk.AnalyticalAutomationTools.ViewModel
{
    public enum RequestType
    {
        LoadDynamoPlayer,
        RunScript,
        RunCompleted,
        HighlightElements
    }
}
