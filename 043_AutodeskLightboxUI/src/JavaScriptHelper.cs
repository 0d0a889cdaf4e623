using Autodesk.UI.Windows.WebOnDesktop.Controls; 

using System; 

using Autodesk.Revit.ApplicationServices;

using Newtonsoft.Json; 

namespace Autodesk.LightboxUI 
{ 
    /// <summary> 
    /// Class with helper functions for JavaScript data handling 
    /// </summary> 
    static internal class JavaScriptHelper 
    { 
        /// <summary> 
        /// Gracefully calls a JavaScript callback function for notification 
        /// </summary> 
        /// <param name="callback">Callback function that will be called</param> 
        /// <param name="args">The notification arguments</param> 
        internal static void InvokeJavaScriptCallback(IJavaScriptCallback callback, params object[] args) 
        { 
            // A null or non-executable callback is ignored, so a page that is not ready does not
            // cause an error.
            if (callback != null && callback.CanExecute) 
            { 
                // Only synchronous InvalidOperationException is caught here. Failures that happen
                // later in the asynchronous call are not seen by this method.
                try 
                { 
                    //Note: This API is asynchronous but returns void. 
                    callback.ExecuteAsync(args); 
                } 
                catch (InvalidOperationException invalidOperationException) 
                { 
                    // The failure is reported as a warning and not rethrown, so the calling code
                    // continues.
                    Application.PostInHouseDbgWarn("Error when executing js callback: " + invalidOperationException.Message, "Owner of Lightbox", "2024/05/31"); 
                } 
            } 
        } 
    } 
} 
