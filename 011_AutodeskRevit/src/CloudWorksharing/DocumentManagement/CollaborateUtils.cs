/*
 * Static helpers that write collaboration status to the Revit journal and judge whether a
 * task-based request succeeded. All of them end in JournalCollaborationStatus, which needs
 * Application to be set first; DocumentManagementApplication does this in OnStartup. The check
 * methods run in layers: task cancellation and fault first, then a null response, then the HTTP
 * status of a RestResponse. They return false on failure so callers can bail out.
 */
using System;
using System.Threading.Tasks;
using Autodesk.Http;
using ControlledApplication = Autodesk.Revit.ApplicationServices.ControlledApplication;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace Autodesk.Revit.CloudWorksharing.DocumentManagement
{
    public static class CollaborateUtils
    {
        /// <summary>
        /// Until this is assigned, every journaling call here fails because there is no application
        /// to write to.
        /// </summary>
        public static ControlledApplication Application;

        /// <summary>
        /// Each line has the form "Collaborate: &lt;caller&gt;: &lt;message&gt;", so a caller "X"
        /// and message "done" give "Collaborate: X: done".
        /// </summary>
        public static void JournalCollaborationStatus(string callersName, string message)
        {
            Application.WriteJournalComment("Collaborate: " + callersName + ": " + message, true);
        }

        public static void JournalCollaborationException(string callersName, string message, Exception e)
        {
            string eMessage = GetExceptionMessage(e);
            JournalCollaborationStatus(callersName, message + eMessage);
        }

        /// <summary>
        /// The full exception text, including stack trace and inner exceptions, is only returned
        /// when the VerboseExceptionJournaling debug mode is set. Otherwise the result is an empty
        /// string, so JournalCollaborationException journals the message alone.
        /// </summary>
        public static string GetExceptionMessage(Exception e)
        {
            if (Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("VerboseExceptionJournaling"))
                return e.ToString();
            return "";
        }

        /// <summary>
        /// A task that is still running is neither cancelled nor faulted, so it passes. The
        /// caller's later read of Result then waits for it.
        /// </summary>
        private static bool CheckTaskSuccess<TResponse>(string caller, string action, Task<TResponse> task)
            where TResponse : class
        {
            // Cancellation is checked before faults, so a cancelled task is journaled as
            // cancelled.
            if (task.IsCanceled)
            {
                JournalCollaborationStatus(caller, "Unable to " + action + ", request cancelled.");
                return false;
            }

            if (task.IsFaulted)
            {
                if (task.Exception != null)
                {
                    Exception exception = task.Exception;
                    // Task faults arrive wrapped in an AggregateException, and the first inner
                    // exception gives the useful type name and message.
                    if (task.Exception.InnerException != null)
                    {
                        exception = task.Exception.InnerException;
                    }

                    JournalCollaborationStatus(caller, $"Unable to {action}, {exception.GetType().FullName}: '{exception.Message}'");
                }
                else
                {
                    JournalCollaborationStatus(caller, $"Unable to {action}, task fauled.");
                }
                return false;
            }

            return true;
        }

        // This method is for Fluent Rest Response Message
        public static bool CheckFluentRequestSuccess<T>(string caller, string action, string correlationId, Task<T> task) where T : RestResponse
        {
            // Cancelled and faulted tasks are rejected and journaled before Result is read, so
            // reading it here does not rethrow their failures.
            if (!CheckTaskSuccess(caller, action, task))
                return false;

            var response = task.Result;
            if (response != null)
            {
                if (!response.IsSuccessStatusCode)
                {
                    // The correlation id is added only when it has visible text. An empty or
                    // whitespace id gives the plain message.
                    if (!string.IsNullOrWhiteSpace(correlationId))
                    {
                        JournalCollaborationStatus(caller,
                            $"CorrelationId: {correlationId} - Unable to {action}, status is {response.StatusCode}.");
                    }
                    else
                    {
                        JournalCollaborationStatus(caller,
                            $"Unable to {action}, status is {response.StatusCode}.");
                    }

                    return false;
                }
            }
            else
            {
                // A null response counts as failure but writes nothing to the journal.
                return false;
            }

            return true;
        }

        // This method is for C6 Http RestResponseMessage
        public static bool CheckRequestSuccess<TResponse>(string caller, string action, Task<TResponse> task, string correlationId = null) where TResponse:class
        {
            if (!CheckTaskSuccess(caller, action, task))
                return false;

            var response = task.Result;
            return CheckRequestSuccess(caller, action, response, correlationId);
        }

        /// <summary>
        /// Only RestResponse objects get their status checked. Any other non-null response passes,
        /// and a null one fails without being journaled. Here the correlation id is only tested for
        /// null, so an empty id still adds the "CorrelationId:" prefix.
        /// </summary>
        public static bool CheckRequestSuccess<TResponse>(string caller, string action, TResponse response, string correlationId = null) where TResponse:class
        {
            if (response != null)
            {
                // we might be calling into a method that uses the old c6 Http stack, in which case
                // our response object will be a RestResponse object, in this case checking the IsSuccessStatusCode
                // will unwrap a possible error message and give us more information about the error.
                if (response is RestResponse restResponse && !restResponse.IsSuccessStatusCode)
                {
                    if (correlationId != null)
                    {
                        JournalCollaborationStatus(caller,
                        $"CorrelationId: {correlationId} - Unable to {action}, status is {restResponse.StatusCode}.");
                    }
                    else
                    {
                        JournalCollaborationStatus(caller,
                        $"Unable to {action}, status is {restResponse.StatusCode}.");
                    }

                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

    }
}
