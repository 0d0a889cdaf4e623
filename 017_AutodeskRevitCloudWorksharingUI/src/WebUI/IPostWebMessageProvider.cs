/*
 * Contract for posting one string message through PostWebMessage.
 */
namespace Autodesk.Revit.CloudWorksharing.UI.WebUI;

public interface IPostWebMessageProvider
{
    void PostWebMessage(string message);
}
