/*
 * Logs an exception's inner-exception chain to the journal and routes an exception through a fixed
 * chain of handlers. handleException lets skipped-command exceptions escape at once. Otherwise it
 * offers the exception to each DataStorageExceptionHandlerUtility handler in turn and stops at the
 * first that returns true. The session token is passed only to the model-missing check.
 */
using System;
using System.ServiceModel;

using Autodesk.Revit.CloudWorksharing.ModelData.ModelService;

using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;

using DataStorageClient.Exceptions;

namespace Autodesk.Revit.CloudWorksharing.ModelData.ModelService
{
    public static class DataStorageExceptionHanlder
    {
        public static void outputExceptionMessageToJournal(Exception e)
        {
            // The indent grows by two spaces per level, so the outer exception is logged with two
            // spaces, its inner exception with four, and so on down the chain.
            string sIdent = string.Empty;
            Exception ex = e;
            while (ex != null)
            {
                sIdent = sIdent + "  ";
                DataStorageClientUtils.LogMessage(sIdent + ex.GetType().ToString() + ": " + ex.Message);
                ex = ex.InnerException;
            }

            return;
        }

        public static void handleException(Exception e, ServiceSessionToken sessionToken)
        {
            ServiceModelSessionToken serviceModelSessionToken = null;
            // Only a ServiceModelSessionToken is kept; any other token, or null, leaves null to be
            // passed to HandleModelMissingException.
            if (sessionToken != null && sessionToken is ServiceModelSessionToken)
            {
                serviceModelSessionToken = (ServiceModelSessionToken)sessionToken;
            }

            if (e is ServerCommandSkippedException)
            {
                // Skipped server commands bypass every handler below and reach the caller as the
                // same exception object.
                throw e;
            }

            // A handler returning false passes the exception to the next one, so this order
            // decides which handler wins when several could match.
            if (!DataStorageExceptionHandlerUtility.HandleServiceCommunicationException(e))
            {
                if (!DataStorageExceptionHandlerUtility.HandleModelMissingException(e, serviceModelSessionToken)) // check it before ModelDataException
                {
                    if (!DataStorageExceptionHandlerUtility.HandleModelCorruptedException(e))
                    {
                        if (!DataStorageExceptionHandlerUtility.HandleServicePermissionException(e))
                        {
                            if (!DataStorageExceptionHandlerUtility.HandleAuthenticationException(e))
                            {
                                if (!DataStorageExceptionHandlerUtility.HandleAuthorizationException(e))
                                {    
                                    // Contention is checked before the broader data-fault mapping,
                                    // so a busy model keeps its lock-busy exception.
                                    if (!DataStorageExceptionHandlerUtility.HandleModelAccessContentionException(e))
                                    {
                                        if (!DataStorageExceptionHandlerUtility.HandleServiceDataException(e))
                                        {
                                            // Reached only when every earlier handler returned
                                            // false; its own result is not checked.
                                            DataStorageExceptionHandlerUtility.HandleServiceInsideException(e);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }



    }
}
