/*
 * Turns exceptions raised while loading A360 resources into task dialogs for the user and reports
 * whether each exception was recognized. CommonExceptionProcessed tests the exception's type in a
 * fixed order, and the first matching branch wins. An AggregateException is handled by running the
 * same method on each inner exception. An HttpResponseException goes through
 * HttpResponseErrorMessage and then HttpResponseErrorMessageWithStatusCode, which journals the
 * status code and picks the message. The bShowErrorMessaging flag controls only whether dialogs
 * appear; the return value is the same either way.
 */
using System.Net;
using Autodesk.Http;
using Autodesk.Revit.UI;
using DataStorageClient.Exceptions;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using Autodesk.Revit.CloudWorksharing.DocumentManagement;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Revit.DB.Collaborate;

namespace Autodesk.Revit.CloudWorksharing.UI.Link;

/// <summary>
/// This is a utility class for A360ResourceUIServer to simplify behaviors implementation.
/// </summary>
public class A360ResourceUIServerExceptionUtils
{
    /// <summary>
    /// Used only by HttpResponseErrorMessageWithStatusCode, to journal the HTTP status code.
    /// </summary>
    private ICloudWorksharingJournalLogger _logger;

    public A360ResourceUIServerExceptionUtils(ICloudWorksharingJournalLogger logger)
    {
        _logger = logger;
    }
    
    /// <summary>
    /// Process exceptions and show TaskDialog for exceptions in A360 resource to user. 
    /// </summary>
    /// <param name="ex">The target exception.</param>
    /// <param name="bShowErrorMessaging">If this is true, show errors to user</param>    
    /// <returns>True if the exception can be processed.</returns>
    public bool CommonExceptionProcessed(Exception ex, bool bShowErrorMessaging)
    {
        // A null exception counts as not processed, so an aggregate that contains a null inner
        // exception makes the whole result false.
        if (ex == null)
            return false;

        if (ex is InvalidLinkBetweenDifferentA360ProjectsException)
        {
            if (bShowErrorMessaging)
            {
                var exception = ex as InvalidLinkBetweenDifferentA360ProjectsException;

                // The instruction is built from the host project and the content from the linked
                // model, each formatted into its own resource template.
                String instruction = String.Format(Properties.Resources.InvalidLinkToA360ProjectInstruction, exception.HostProject);
                String content = string.Format(Properties.Resources.InvalidLinkToA360ProjectContent, exception.LinkedModel);

                TaskDialogUtils.showTaskDialog(Properties.Resources.InvalidLinkTitle, instruction, content,
                    TaskDialogCommonButtons.Ok, TaskDialogResult.Ok);
            }
            return true;
        }
        else if (ex is UnauthenticatedClientUserException 
                 || ( ex is SEHException && !ManageSSO.isLoginValid()))
        {
            // An SEHException lands here only when ManageSSO reports the login as invalid;
            // otherwise it matches no later branch and the method returns false.
            if (bShowErrorMessaging)
            {
                TaskDialogUtils.showTaskDialog(
                    Properties.Resources.UnauthenticatedUserTitle, 
                    Properties.Resources.UnauthenticatedUserMessage,  "",
                    TaskDialogCommonButtons.Ok, 
                    TaskDialogResult.Ok );
            }
            return true;
        }
        else if (ex is AggregateException)
        {
            var innerExceptions = ex as AggregateException;
            if (innerExceptions == null)
                return false;
            // The result starts true and is ANDed with each inner result. It is true only if every
            // inner exception is processed, and an empty aggregate gives true. Because &= does not
            // short-circuit, every inner exception is still visited and may show its own dialog
            // after an earlier one fails.
            bool result = true;
            foreach (var innerEx in innerExceptions.InnerExceptions)
            {
                result &= this.CommonExceptionProcessed(innerEx, bShowErrorMessaging);
            }
            return result;
        }
        // server (central/resource) unauthorized
        else if (ex is ServerUnauthorizedResourceException)
        {
            if (bShowErrorMessaging)
            {
                TaskDialogUtils.showTaskDialog(
                    Properties.Resources.A360NotAuthorizedTitle, 
                    Properties.Resources.A360NotAuthorizedMessage, "",
                    TaskDialogCommonButtons.Ok, 
                    TaskDialogResult.Ok );
            }
            return true;
        }
        else if (ex is InvalidOperationException ||
                 ex is HttpRequestException)
        {
            // The network check separates being offline from other request failures; both cases
            // count as processed and differ only in the dialog shown.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                if (bShowErrorMessaging)
                {
                    TaskDialogUtils.showTaskDialog(
                        Properties.Resources.NoConnection,
                        Properties.Resources.NoInternetConnection,
                        Properties.Resources.YouMustConnect,
                        TaskDialogCommonButtons.Close,
                        TaskDialogResult.Close
                    );
                }
                return true;
            }
            else 
            {
                if (bShowErrorMessaging)
                {
                    // The exception's own message becomes the dialog content, so the user sees the
                    // underlying error text.
                    TaskDialogUtils.showTaskDialog(
                        Autodesk.Revit.CloudWorksharing.UI.Properties.Resources.A360ErrorTitle,
                        Autodesk.Revit.CloudWorksharing.UI.Properties.Resources.A360ErrorMessage,
                        ex.Message,
                        TaskDialogCommonButtons.Close,
                        TaskDialogResult.Close
                    );
                }
                return true;
            }
        }
        else if (ex is HttpResponseException exHttp)
        {
            String message = "";
            // The message starts empty and is filled by the helper. If the exception has no
            // response, it stays empty and the result is false, but the dialog is still shown when
            // messaging is on.
            bool bResult = this.HttpResponseErrorMessage(exHttp, ref message);
            if (bShowErrorMessaging)
            {
                TaskDialogUtils.showTaskDialog(
                    Autodesk.Revit.CloudWorksharing.UI.Properties.Resources.A360ErrorTitle,
                    message, 
                    "",
                    TaskDialogCommonButtons.Close,
                    TaskDialogResult.Close
                );
            }
            return bResult;
        }
        return false;
    }

    private bool HttpResponseErrorMessage(HttpResponseException exHttp, ref string errorMessage)
    {
        // With no response there is no status code to map, so the caller gets false.
        if ( exHttp == null || exHttp.Response == null )
            return false;

        return HttpResponseErrorMessageWithStatusCode(exHttp.Response.StatusCode, ref errorMessage);
    }

    private bool HttpResponseErrorMessageWithStatusCode(HttpStatusCode statusCode, ref string errorMessage)
    {
        // Every status code is journaled before it is mapped; for example, a 404 logs "Error:
        // HTTPResponseCode NotFound".
        _logger.JournalCollaborationStatus(
            "CommonManagementClientExceptionProcessed", 
            "Error: HTTPResponseCode " + statusCode.ToString());

        // A 401 reuses the unauthenticated-user message, while 403 and 503 have their own
        // messages. Any other code, such as 404, falls through to the generic A360 message and
        // still returns true, so this method never returns false.
        if (HttpStatusCode.Unauthorized == statusCode)
        {
            errorMessage = Autodesk.Revit.CloudWorksharing.UI.Properties.Resources.UnauthenticatedUserMessage;
            return true;
        }
        else if (HttpStatusCode.Forbidden == statusCode)
        {
            errorMessage = Autodesk.Revit.CloudWorksharing.UI.Properties.Resources.Http403Forbidden;
            return true;
        }
        else if (HttpStatusCode.ServiceUnavailable == statusCode)
        {
            errorMessage = Autodesk.Revit.CloudWorksharing.UI.Properties.Resources.Http503ServiceUnavailable;
            return true;
        }

        errorMessage = Autodesk.Revit.CloudWorksharing.UI.Properties.Resources.A360ErrorMessage;
        return true;
    }
}
