/*
 * Holds the name string used for the model browser's open document event.
 */
namespace ModelBrowser
{
    class ModelBrowserAddinEvent
    {
        public ModelBrowserAddinEvent() { }

        public static string OpenDocumentEvent = "ModelBrowserOpenDocumentEvent";
    }
}
