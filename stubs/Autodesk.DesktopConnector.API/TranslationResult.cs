// Stand-in for the desktop connector client library (Autodesk.DesktopConnector.API): what translating one item ended with.
namespace Autodesk.DesktopConnector.API
{
    public class TranslationResult
    {
        public Result Result { get; set; }
    }
}
