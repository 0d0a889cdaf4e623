/*
 * Shared helpers for the cloud client code. They check that an awaited REST task finished with a
 * success status and journal any failure, serialize objects to JSON, and ask Revit's cloud
 * external service whether BIM 360 accounts exist. Both request checks first call CheckTaskSuccess
 * for cancellation or faults and then inspect the response status. Every failure message goes
 * through JournalCollaborationStatus.
 */
using System;
using System.Threading.Tasks;
using System.IO;
using System.Runtime.Serialization.Json;
using UIFrameworkServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using ExternalServices = Autodesk.Revit.DB.ExternalService.ExternalServices;
using Autodesk.Revit.DB.ExtensibleStorage;
using Machine = System.Environment;
using File = System.IO.File;
using Path = System.IO.Path;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Structure;
using System.Linq.Expressions;
using ModelBrowserDB.C4R;
using Autodesk.C4R.Versioning.Client.Requests;
using Newtonsoft.Json;


namespace ModelBrowserDB
{
    public class Utility
    {
        /// <summary>
        /// Check whether the task completed without being cancelled or faulted.
        /// </summary>
        private static bool CheckTaskSuccess<TResponse>(string caller, string action, Task<TResponse> task)
            where TResponse : class
        {
            if (task.IsCanceled)
            {
                JournalCollaborationStatus(caller, $"Unable to {action}, request cancelled.");
                return false;
            }

            if (task.IsFaulted)
            {
                if (task.Exception != null)
                {
                    System.Exception ex = task.Exception;
                    // Unwraps one level of the AggregateException so the journal shows the
                    // underlying exception type and message rather than the wrapper.
                    if (task.Exception.InnerException != null)
                    {
                        ex = task.Exception.InnerException;
                    }
                    JournalCollaborationStatus(caller, $"Unable to {action}, {ex.GetType().FullName}: '{ex.Message}'");
                }
                else
                {
                    JournalCollaborationStatus(caller, $"Unable to {action}, task fauled.");
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Works like CheckRequestSuccess, but puts the correlation ID in front of the status
        /// message when the ID is not blank or whitespace.
        /// </summary>
        public static bool CheckFluentRequestSuccess<T>(string caller, string action, string correlationId, Task<T> task) where T:Autodesk.Http.RestResponse
        {
            if (!CheckTaskSuccess<T>(caller, action, task))
            {
                return false;
            }

            // Since Result is already typed T, this pattern fails only when Result is null. That
            // case returns false without writing a journal entry.
            if (task.Result is T response)
            { 
                if (!response.IsSuccessStatusCode)
                {
                    if (!string.IsNullOrWhiteSpace(correlationId))
                    {
                        JournalCollaborationStatus(caller, $"CorrelationId: {correlationId} - Unable to {action}, status is {response.StatusCode}.");
                    }
                    else
                    {
                        JournalCollaborationStatus(caller, $"Unable to {action}, status is {response.StatusCode}.");
                    }
                    
                    return false;
                }
            }
            else
            {
                return false;
            }

            {
                return true;
            }
        }

        /// <summary>
        /// Check whether we've got to this point by awaiting a subclass of RestResponse
        /// then test the status.
        /// </summary>
        public static bool CheckRequestSuccess<TResponse>(string caller, string action, Task<TResponse> task)
            where TResponse: Autodesk.Http.RestResponse
        {
            if (!CheckTaskSuccess<TResponse>(caller, action, task))
            {
                return false;
            }

            // As in CheckFluentRequestSuccess, a null Result returns false silently.
            if (task.Result is TResponse response)
            {
                if (!response.IsSuccessStatusCode)
                {
                    JournalCollaborationStatus(caller, $"Unable to {action}, status is {response.StatusCode}.");
                    return false;
                }
            }
            else
            {
                return false;
            }
            
            {
                return true;
            }
        }

        /// <summary>
        /// Produces entries such as "Collaborate:
        /// VersioningServiceClient.publishModelLatestVersion: Unable to ..." in the Revit journal.
        /// </summary>
        public static void JournalCollaborationStatus(string callersName, string message)
        {
            JournalService.outputComment("Collaborate: " + callersName + ": " + message);
        }

        public static string convertJSON(Type T, object o)
        {
            // Disposing the reader below also closes this stream, so it needs no separate using.
            MemoryStream mStream = new MemoryStream();
            // The serializer is built for contract type T, so o must be an instance that contract
            // can write.
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(T);
            serializer.WriteObject(mStream, o);
            // Rewinds to the start so the reader sees everything just written.
            mStream.Position = 0;
            using (StreamReader reader = new StreamReader(mStream))
            {
                string strJSON = reader.ReadToEnd();
                // Strips the "\/Date(" and ")\/" wrappers the serializer puts around DateTime
                // values, leaving the bare millisecond count plus any offset suffix. For example,
                // "\/Date(123)\/" becomes "123".
                strJSON = strJSON.Replace("\\/Date(", "").Replace(")\\/", "");
                return strJSON;
            }
        }

        public static async Task<bool> HasBIM360AccountsAsync()
        {
            var externalService = ExternalServices.BuiltInExternalServices.CloudExternalService;
            // The as cast and null-conditional call yield null when the service is not a
            // SingleServerService. The method then returns false rather than throwing.
            var externalServiceLink = ExternalServiceRegistry.GetService(externalService) as SingleServerService;
            var externalServer = externalServiceLink?.GetServer(externalServiceLink.GetActiveServerId());
            var cloudExternalServer = externalServer as ICloudExternalServer;

            if (cloudExternalServer != null)
            {
                // The account check runs on a thread-pool thread, so the caller's thread is not
                // blocked while it runs.
                return await Task.Run(() => cloudExternalServer.HasBIM360Accounts()).ConfigureAwait(false);
            }

            return false;
        }
    }
}
