using System;
using System.Collections.Generic;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Model;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Locks;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Scheduling;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.SessionToken;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Synchronization;

using DataStorageClient.Exceptions;
using System.ServiceModel;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.Proxy;

namespace DataStorageClient
{
    /// <summary>
    /// Static facade over DataStoragePermissionsClientImplementation. Each call goes through the
    /// shared Retry instance, and any exception is routed to handleException or a more specific
    /// handler. Out parameters are always nulled before the try and again in the catch, so callers
    /// never see partial results after a failure.
    /// </summary>
    public static class DataStoragePermissionsClient
    {
        private static Retry m_retryObj;
        private static Retry Retry
        {
            get
            {
                // The Retry instance is created lazily on first use and then shared by every call.
                // There is no locking, so two threads racing on first use could each build one.
                if (m_retryObj == null)
                {
                    m_retryObj = new Retry(new GeneralRetryAlgo(1 /* time */));
                }
                return m_retryObj;
            }
            set { m_retryObj = value; }
        }

        /// <summary>
        /// Logs the exception chain, outermost first, adding two spaces of indent per level. For an
        /// exception with one inner exception, the first line gets 2 spaces and the second gets 4.
        /// </summary>
        public static void outputExceptionMessageToJournal(Exception e)
        {
            string strIndent = string.Empty;
            for (Exception ex = e; ex != null; ex = ex.InnerException)
            {
                strIndent += "  ";
                DataStorageClientUtils.LogMessage(strIndent + ex.GetType().ToString() + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Called when an exception is generated in one of the DataStorageClient functions.
        /// </summary>
        /// <param name="e">exception of unknown type</param>
        public static void handleException(Exception e, ServiceSessionToken sessionToken)
        {
            ServiceModelSessionToken serviceModelToken = null;
            // Only a model-level token can be used to resolve a missing model. Any other token
            // kind passes null to HandleModelMissingException.
            if (sessionToken != null && sessionToken is ServiceModelSessionToken)
            {
                serviceModelToken = (ServiceModelSessionToken)sessionToken;
            }

            // Skipped commands are rethrown unchanged, so the chain of handlers below never
            // converts them.
            if (e is ServerCommandSkippedException)
            {
                // Using "throw e" resets the stack trace to this point.
                throw e;
            }

            // The handlers are tried in order, and the first one that returns true stops the
            // chain. Each assignment to bReset short-circuits the next check, so reordering them
            // changes which handler claims an exception that fits several of them.
            bool bReset = DataStorageExceptionHandlerUtility.HandleServiceCommunicationException(e);

            if (!bReset &&
                !(bReset = DataStorageExceptionHandlerUtility.HandleModelMissingException(e, serviceModelToken)) &&
                !(bReset = DataStorageExceptionHandlerUtility.HandleModelCorruptedException(e)) && 
                !(bReset = DataStorageExceptionHandlerUtility.HandleModelLockAbortedException(e)) &&
                !(bReset = DataStorageExceptionHandlerUtility.HandleServicePermissionException(e)) &&
                !(bReset = DataStorageExceptionHandlerUtility.HandleAuthorizationException(e)) &&
                !(bReset = DataStorageExceptionHandlerUtility.HandleIncompatibleOverwritten(e)) &&
                !(bReset = DataStorageExceptionHandlerUtility.HandleServerLowDiskSpaceException(e)))
            {
                // This is the fallback for any exception no earlier handler claimed.
                DataStorageExceptionHandlerUtility.HandleServiceInsideException(e);
            }
        }

        /// <summary>
        /// Electronic Permission: client calls to server to retrieve the checkout permissions.
        ///     If this permission request fails then the given user will not be able
        ///     to checkout, or checkin any of the worksets or elements for this model.
        /// </summary>
        /// <param name="sessionToken">model session token</param>
        /// <param name="bReadOnly">read only set to true if no checkouts are desired.  Set to false allows checkouts</param>
        /// <param name="localModelVersion"> model version</param>
        /// <param name="lockTally">More information about the status of the lock.</param>
        /// <returns>Lock status</returns>
        public static LockStatus lockPermissions(ServiceModelSessionToken sessionToken, bool bReadOnly, ModelVersion localModelVersion, out uint lockTally)
        {
            // Starts as LockError, so any handled failure path returns an error status unless the
            // call completes or contention is detected.
            LockStatus pstatus = LockStatus.LockError;
            // The out parameter must be assigned before the try, because the catch can return
            // without the retried call having set it.
            lockTally = 0;
            try
            {
                // The buffered call goes through Retry, so transient faults are retried before the
                // catch below sees them. The lock-specific handlers there run only once the
                // retries are exhausted.
                Retry.delLockStatusSTUV<ServiceModelSessionToken, bool, ModelVersion, uint> m_delLockStatusSTUV = DataStoragePermissionsClientImplementation.lockPermissions;
                pstatus = Retry.RetLockStatusFourDiffParamIIIO<ServiceModelSessionToken, bool, ModelVersion, uint>(m_delLockStatusSTUV, sessionToken, bReadOnly, localModelVersion, out lockTally);
            }
            catch (Exception e)
            {
                //NOTE: these exceptions are handled directly so as to not retry this time
                if (!DataStorageExceptionHandlerUtility.HandleAdminLockDBException(e) && 
                    !DataStorageExceptionHandlerUtility.HandleAdminLockBusyException(e))
                {
                    // Contention is reported as a status rather than thrown, so the caller gets
                    // LockDBContention back and decides whether to try again. Every other
                    // unhandled fault leaves the status at LockError.
                    if (DataStorageExceptionHandlerUtility.IsModelLockDBContentionException(e))
                    {
                        pstatus = LockStatus.LockDBContention;
                    }
                    else if (!DataStorageExceptionHandlerUtility.HandleModelLockDBException(e))
                    {
                        // Reached only when no admin-lock or model-lock handler claimed the
                        // exception. handleException then maps it to a client error or rethrows
                        // it, so the LockError return is seen only if that call returns normally.
                        handleException(e, sessionToken);
                    }
                }
            }
            return pstatus;
        }

        /// <summary>
        /// Electronic Permission: Commits element and workset checkout permissions to the permission db.
        /// </summary>
        /// <param name="sessionToken">model session token</param>
        public static void commitPermissions(ServiceModelSessionToken sessionToken)
        {
            // The patient retry wraps the call for the duration of the using block. It layers
            // contention retrying over lock-busy retrying, so both conditions are waited out
            // before the catch is reached. Disposing it ends that scope whether the commit
            // succeeds or throws.
            using (var patientOperationRetry = new PatientOperationRetry(Retry,
                                                   new ModelLockDBContentionRetryAlgo(
                                                       new ModelLockBusyRetryAlgo(sessionToken,"permissions"))))
            {
                try
                {
                    Retry.ActWith1Params<ServiceModelSessionToken>(DataStoragePermissionsClientImplementation.commitPermissions, sessionToken);
                }
                catch (Exception e)
                {
                    //NOTE: these exceptions are handled directly so as to not retry this time
                    if (!DataStorageExceptionHandlerUtility.HandleAdminLockDBException(e) &&
                        !DataStorageExceptionHandlerUtility.HandleAdminLockBusyException(e))
                    {
                        if (DataStorageExceptionHandlerUtility.IsModelLockDBContentionException(e))
                        {
                            // Contention is rethrown as a lock-busy exception, so callers only
                            // have to handle one "server busy" type for commit. The original fault
                            // is kept as the inner exception.
                            throw new ServerModelLockBusyException("Converted from model lock db contention exception",
                                                       e);
                        }

                        // Ordering matters here. A fault claimed by the model-lock-DB handler must
                        // not also be treated as lock busy or passed to handleException.
                        if (!DataStorageExceptionHandlerUtility.HandleModelLockDBException(e))
                        {
                            if (DataStorageExceptionHandlerUtility.IsModelLockBusyException(e))
                            {
                                throw new ServerModelLockBusyException("Converted from model lock busy exception",
                                                                       e);
                            }
                            handleException(e, sessionToken);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Electronic Permission: client calls to server to unlock a model and signals that it will no longer communicate with the model.
        /// </summary>
        /// <param name="sessionToken">model session token</param>
        /// <returns>Lock status</returns>
        public static LockStatus unlockPermissions(ServiceModelSessionToken sessionToken)
        {
            LockStatus pstatus = LockStatus.LockError;
            // Unlike commitPermissions, only contention is retried patiently here. A lock-busy
            // condition is not waited out on unlock.
            using (var patientOperationRetry = new PatientOperationRetry(Retry,
                                           new ModelLockDBContentionRetryAlgo(sessionToken, "permissions")) )
            {
                try
                {
                    // The returned status is kept only on success. Otherwise pstatus stays
                    // LockError.
                    pstatus = Retry.FuncWith1Params<LockStatus, ServiceModelSessionToken>(DataStoragePermissionsClientImplementation.unlockPermissions, sessionToken);
                }
                catch (Exception e)
                {
                    //NOTE: these exceptions are handled directly so as to not retry this time           
                    if (!DataStorageExceptionHandlerUtility.HandleAdminLockDBException(e) &&
                        !DataStorageExceptionHandlerUtility.IsModelLockDBContentionException(e) &&
                        !DataStorageExceptionHandlerUtility.HandleModelLockDBException(e))
                    {
                        handleException(e, sessionToken);
                    }
                }
            }
            return pstatus;
        }


        /// <summary>
        /// Electronic Permission: client calls to server to read all users associated with the local model.
        /// </summary>
        /// <param name="sessionToken">model session token</param>
        /// <param name="userTable">user usernames</param>
        /// <returns>returns true if the usertable is valid and false otherwise.</returns>
        public static bool readAllUsernames(ServiceModelSessionToken sessionToken, out UserTable userTable)
        {
            userTable = null;
            bool retVal = false;
            try
            {
                Retry.delBoolSTio<ServiceModelSessionToken, UserTable> m_delBoolSTio = DataStoragePermissionsClientImplementation.readAllUsernames;
                retVal = Retry.RetBoolTwoDiffParamIO<ServiceModelSessionToken, UserTable>(m_delBoolSTio, sessionToken, out userTable);
            }
            catch (Exception e)
            {
                // Nulled again here because the retried call may have assigned the out value
                // before it threw.
                userTable = null;
                handleException(e, sessionToken);
            }
            return retVal;
        }


        /// <summary>
        /// Electronic Permission (ePermission A1): client calls to server to read all Element Permission records associated with the local model.
        /// </summary>
        /// <param name="sessionToken">model session token</param>
        /// <param name="elementCheckoutRecords">Checkouts of elements.</param>
        /// <param name="latestTransId">Latest model transactionId.</param>
        ///  <returns>returns true if the permissionRecords are valid and false otherwise.</returns>
        public static bool readAllElementPermissionRecords(ServiceModelSessionToken sessionToken, out List<PermissionRecord> elementCheckoutRecords,
                                                            out PermissionsTransactionId latestTransId)
        {
            elementCheckoutRecords = null;
            latestTransId = null;
            bool retVal = false;
            try
            {
                Retry.delBoolSTUioo<ServiceModelSessionToken, List<PermissionRecord>, PermissionsTransactionId> m_delBoolSTUioo = DataStoragePermissionsClientImplementation.readAllElementPermissionRecords;
                // The whole element permission set comes back in one buffered reply. For large
                // models, readAllElementPermissionRecordsIntoTempFileOnServer below sends the data
                // by server-side file instead.
                retVal = Retry.RetBoolThreeDiffParamIOO<ServiceModelSessionToken, List<PermissionRecord>, PermissionsTransactionId>(m_delBoolSTUioo, sessionToken, out elementCheckoutRecords,
                                                                                            out latestTransId);
            }
            catch (Exception e)
            {
                elementCheckoutRecords = null;
                latestTransId = null;
                handleException(e, sessionToken);
            }
            return retVal;
        }

        /// <summary>
        /// The server writes the element records into strFileName, compressed if bCompressFile is
        /// set. Only the transaction id comes back directly.
        /// </summary>
        public static bool readAllElementPermissionRecordsIntoTempFileOnServer(
                    ServiceModelSessionToken sessionToken, string strFileName, bool bCompressFile,
                    out PermissionsTransactionId latestTransId)
        {
            latestTransId = null;
            bool retVal = false;
            try
            {
                Retry.delBoolSTUViiio<ServiceModelSessionToken, string, bool, PermissionsTransactionId> m_delBoolSTUViiio = DataStoragePermissionsClientImplementation.readAllElementPermissionRecordsIntoTempFileOnServer;
                retVal = Retry.RetBoolFourDiffParamIIIO<ServiceModelSessionToken, string, bool, PermissionsTransactionId>(
                                                    m_delBoolSTUViiio, sessionToken, strFileName, bCompressFile, out latestTransId);
            }
            catch (Exception e)
            {
                latestTransId = null;
                handleException(e, sessionToken);
            }
            return retVal;
        }


        /// <summary>
        /// Electronic Permission: client calls to server to read all workset checkout records associated with the local model.
        /// </summary>
        /// <param name="sessionToken">model session token</param>
        /// <param name="worksetCheckoutRecords">Checkouts of worksets.</param>
        /// <returns>returns true if the permissionRecords are valid and false otherwise.</returns>
        public static bool readAllWorksetCheckoutRecords(ServiceModelSessionToken sessionToken, out List<PermissionRecord> worksetCheckoutRecords)
        {
            worksetCheckoutRecords = null;
            bool retVal = false;
            try
            {
                Retry.delBoolSTio<ServiceModelSessionToken, List<PermissionRecord>> m_delBoolSTio = DataStoragePermissionsClientImplementation.readAllWorksetCheckoutRecords;
                retVal = Retry.RetBoolTwoDiffParamIO<ServiceModelSessionToken, List<PermissionRecord>>(m_delBoolSTio, sessionToken, out worksetCheckoutRecords);
            }
            catch (Exception e)
            {
                worksetCheckoutRecords = null;
                handleException(e, sessionToken);
            }
            return retVal;
        }


        /// <summary>
        /// Electronic Permission: client calls to server to read all request records associated with the local model.
        /// </summary>
        /// <param name="sessionToken">model session token</param>
        /// <param name="requestsPack">Request transactions.</param>
        /// <returns>returns true if the request are valid and false otherwise.</returns>
        public static bool readAllEditingRequestRecords(ServiceModelSessionToken sessionToken, out RequestsPack requestsPack)
        {
            requestsPack = null;
            bool retVal = false;
            try
            {
                Retry.delBoolSTio<ServiceModelSessionToken, RequestsPack> m_delBoolSTio = DataStoragePermissionsClientImplementation.readAllEditingRequestRecords;
                retVal = Retry.RetBoolTwoDiffParamIO<ServiceModelSessionToken, RequestsPack>(m_delBoolSTio, sessionToken, out requestsPack);
            }
            catch (Exception e)
            {
                requestsPack = null;
                handleException(e, sessionToken);
            }
            return retVal;
        }


        /// <summary>
        /// Electronic Permission:Commit this client's element permissions to the server.
        ///    NOTE: This method provides a strong guarantee of committing the element permissions 
        ///          fully to the server, atomic action for the elementPermissions.
        /// </summary>
        /// <param name="sessionToken">model session token</param>
        /// <param name="strFileName">Temp files containing element permissions records to be sent to server.</param>
        /// <param name="isCompressedFile">True if strFileName is compressed.</param>
        /// <param name="newTransId"> the new transaction Id if this commit is successful</param>
        public static void writeElementPermissionRecordsFromTempFileOnServer(ServiceModelSessionToken sessionToken, string strFileName,
                                                              bool isCompressedFile, out PermissionsTransactionId newTransId)
        {
            // Assigned up front so the out parameter is definitely set on every path out of the
            // method.
            newTransId = null;
            try
            {
                Retry.delVoidSTUViiio<ServiceModelSessionToken, string, bool, PermissionsTransactionId> m_delVoidSTUViiio = DataStoragePermissionsClientImplementation.writeElementPermissionRecordsFromTempFileOnServer;
                Retry.RetVoidFourDiffParamIIIO<ServiceModelSessionToken, string, bool, PermissionsTransactionId>(m_delVoidSTUViiio, sessionToken, strFileName, isCompressedFile, out newTransId);
            }
            catch (Exception e)
            {
                newTransId = null;
                handleException(e, sessionToken);
            }
        }

        /// <summary>
        /// Electronic Permission:Commit this client's element permissions to the server.
        /// NOTE: This method does not provide guarantee for committing all the element permissions.
        ///    IF the size of the elementPerRecords is too large, WCF will break the connection with client.
        /// </summary>
        /// <param name="sessionToken">model session token</param>
        /// <param name="elementPermRecords">the element permission records that are checkouted by this user and will be commited</param>
        /// <param name="newTransId"> the new transaction Id of this commit is successful</param>
        public static void writeElementPermissionRecords(ServiceModelSessionToken sessionToken, List<PermissionRecord> elementPermRecords,
            out PermissionsTransactionId newTransId)
        {
            newTransId = null;
            try
            {
                Retry.delVoidSTUiio<ServiceModelSessionToken, List<PermissionRecord>, PermissionsTransactionId> m_delVoidSTUiio = DataStoragePermissionsClientImplementation.writeElementPermissionRecords;
                // The whole list is sent in one message, so a large list can exceed the transport
                // limits. The temp-file variant above avoids this.
                Retry.RetVoidThreeDiffParamIIO<ServiceModelSessionToken, List<PermissionRecord>, PermissionsTransactionId>(m_delVoidSTUiio, sessionToken, elementPermRecords, out newTransId);
            }
            catch (Exception e)
            {
                newTransId = null;
                handleException(e, sessionToken);
            }
        }

        /// <summary>
        /// Electronic Permission:Commit this client's workset checkout permissions to the server.
        /// 
        /// This is a writeAll, so this will wipe out the other workset checkouts for the local model.
        /// clients do not update with the incremental changes.
        /// </summary>
        /// <param name="sessionToken">model session token</param>
        /// <param name="worksetCheckoutRecords">the current list of workset checkout records that are checkouted by this user and will be commited</param>
        public static void writeWorksetCheckoutRecords(ServiceModelSessionToken sessionToken, List<PermissionRecord> worksetCheckoutRecords)
        {
            try
            {
                // This replaces the server's complete workset checkout set for the model, so the
                // list must hold all checkouts, not just the changes.
                Retry.ActWith2Params<ServiceModelSessionToken,List<PermissionRecord> >(DataStoragePermissionsClientImplementation.writeWorksetCheckoutRecords, sessionToken, worksetCheckoutRecords);
            }
            catch (Exception e)
            {
                handleException(e, sessionToken);
            }
        }

        /// <summary>
        /// Electronic Permission: client calls to server to write the all User Permissions.
        /// This is a writeAll, so this will wipe out the other User Permissions for the local Model.
        /// Clients do not update with the incremental changes.
        /// </summary>
        /// <param name="sessionToken">model session token</param>
        /// <param name="userTable">User Permissions</param>
        public static void writeUserTable(ServiceModelSessionToken sessionToken, UserTable userTable)
        {
            try
            {
                // The user table is a full overwrite. Any user omitted here is removed on the
                // server.
                Retry.ActWith2Params<ServiceModelSessionToken,UserTable>(DataStoragePermissionsClientImplementation.writeUserTable, sessionToken, userTable);
            }
            catch (Exception e)
            {
                handleException(e, sessionToken);
            }
        }


        /// <summary>
        /// Electronic Permission: client calls to server to write the all Request records associated with the local model.
        /// This is a writeAll, so this will wipe out the other Request transactions for the local Model.
        /// Clients do not update with the incremental changes.
        /// </summary>
        /// <param name="sessionToken">model session token</param>
        /// <param name="requestsPack"> Request transactions.</param>
        public static void writeEditingRequestRecords(ServiceModelSessionToken sessionToken, RequestsPack requestsPack)
        {
            try
            {
                // The request records are a full overwrite, the same as the workset and user
                // writes.
                Retry.ActWith2Params<ServiceModelSessionToken, RequestsPack>(DataStoragePermissionsClientImplementation.writeEditingRequestRecords, sessionToken, requestsPack);
            }
            catch (Exception e)
            {
                handleException(e, sessionToken);
            }
        }


       
        /// <summary>
        /// Electronic Permission (ePermission A-1): client calls to server to read the latest element 
        ///         permission records associated from a certain point (PermisionTransaction).
        /// </summary>
        /// <param name="sessionToken">model session token</param>
        /// <param name="localTransId">The current element permission cache data.</param>
        /// <param name="updatedElements"> all the permissionRecords that need to be updated.</param>
        /// <param name="deletedElements">all the permissionRecords that need to be deleted</param>
        /// <param name="latestTransId">the latest Transaction id </param>
        /// <returns>non-whole list of permissions, i.e. updates and removes, true if read method is valid and false otherwise</returns>
        public static bool readLatestElementPermissionsUpdates(ServiceModelSessionToken sessionToken,
                                                                PermissionsTransactionId localTransId,
                                                                out List<PermissionRecord> updatedElements,
                                                                out List<PermissionRecord> deletedElements,
                                                                out PermissionsTransactionId latestTransId)
        {
            updatedElements = null;
            deletedElements = null;
            latestTransId = null;
            bool retVal = false;
            Retry.delBoolSTUUViiooo<ServiceModelSessionToken, PermissionsTransactionId, List<PermissionRecord>, PermissionsTransactionId> m_delBoolSTUUViiooo;
            try
            {
                try
                {
                    // An unusable local cache is signalled by throwing QuotaExceededException. The
                    // catch just below treats that the same as an oversized reply and retries over
                    // the streamed proxy. So an invalid cache always goes streamed, and never
                    // through the buffered call.
                    if (localTransId == null ||
                        localTransId.PermssionsIdentity == null ||
                        localTransId.TransactionId == null ||
                        localTransId.TransactionId.isValid() == false)
                    {
                        throw new QuotaExceededException("Invalid local permissions cache.");
                    }
                    // Buffered is tried first. A QuotaExceededException from it, whether from WCF
                    // on a reply that is too large or from the check above, switches to streamed
                    // transfer.
                    m_delBoolSTUUViiooo = DataStoragePermissionsClientImplementation.readLatestElementPermissionsUpdatesBuffered;
                    retVal = Retry.RetBoolFiveDiffParamIIOOO<ServiceModelSessionToken, PermissionsTransactionId, List<PermissionRecord>, PermissionsTransactionId>
                        (m_delBoolSTUUViiooo, sessionToken, localTransId, out updatedElements, out deletedElements, out latestTransId);
                }
                catch (QuotaExceededException qEx)
                {
                    DataStorageClientUtils.LogMessage(
                        string.Format("Using streamed proxy instead of buffered: {0}",
                            qEx.Message)
                    );
                    // The streamed retry runs inside the outer try, so a failure there still falls
                    // through to the general handlers. It is not retried over buffered again.
                    m_delBoolSTUUViiooo = DataStoragePermissionsClientImplementation.readLatestElementPermissionsUpdatesStreamed;
                    retVal = Retry.RetBoolFiveDiffParamIIOOO<ServiceModelSessionToken, PermissionsTransactionId, List<PermissionRecord>, PermissionsTransactionId>
                        (m_delBoolSTUUViiooo, sessionToken, localTransId, out updatedElements, out deletedElements, out latestTransId);
                }
            }
            catch (Exception e)
            {
                updatedElements = null;
                deletedElements = null;
                latestTransId = null;
                // Permission-specific faults are handled first. Only the rest go to the general
                // handler.
                if (!DataStorageExceptionHandlerUtility.HandlePermissionsRelatedException(e))
                {
                    handleException(e, sessionToken);
                }
            }
            return retVal;
        }


        /// <summary>
        /// Electronic Permission (ePermission ): client calls to server to write the all the updates of
        ///         the element permission records
        /// </summary>
        /// <param name="sessionToken">model session token</param>
        /// <param name="addedPermissionRecList"> the permissionRecords that have been added.</param>
        /// <param name="updatedPermissionRecList"> the permissionRecords that have been updated.</param>
        /// <param name="erasedPermissionRecList">the permissionRecords that have been removed.</param>
        /// <param name="newTransId">the new transaction Id if this commit is successful</param>
        public static void writeUpdatedElementPermissionsRecords(ServiceModelSessionToken sessionToken,
                                                                 List<PermissionRecord> addedPermissionRecList, //whenever a new record's added, only add to this list
                                                                 List<PermissionRecord> updatedPermissionRecList, //or whenever there's changes to an existing record
                                                                 List<PermissionRecord> erasedPermissionRecList, //it means a record is deleted, remove the record,
                                                                 out PermissionsTransactionId newTransId)
        {
            newTransId = null;
            try
            {
                Retry.delVoidSTTTUiiiio<ServiceModelSessionToken, List<PermissionRecord>, PermissionsTransactionId> m_delVoidSTTTUiiiio = DataStoragePermissionsClientImplementation.writeUpdatedElementPermissionsRecords;
                // Added, updated and erased lists are sent together in one call. On success
                // newTransId is the server's new transaction id, which callers can use as
                // localTransId for later incremental reads.
                Retry.RetVoidFiveDiffParamIIIIO<ServiceModelSessionToken, List<PermissionRecord>, PermissionsTransactionId>
                    (m_delVoidSTTTUiiiio, sessionToken, addedPermissionRecList, updatedPermissionRecList, erasedPermissionRecList, out newTransId);
            }
            catch (Exception e)
            {
                newTransId = null;
                handleException(e, sessionToken);
            }
        }


        /// <summary>
        /// Electronic Permission (ePermission A-3): client calls to server to poll the server to check if
        ///     the server process is alive.
        /// </summary>
        /// <param name="sessionToken">model session token</param>
        /// <param name="targetNode">target node</param>
        /// <returns>True if the remote service is accessible.  False otherwise.</returns>
        public static bool IsServiceAlive(ServiceSessionToken sessionToken, string targetNode)
        {
            bool bIsAlive = false;
            try
            {
                bIsAlive = Retry.FuncWith2Params<bool,ServiceSessionToken, string>(
                                 DataStoragePermissionsClientImplementation.IsServiceAlive, sessionToken, targetNode);
            }
            catch (TimeoutException)
            {
                // do nothing
            }
            catch (EndpointNotFoundException)
            {
                // do nothing
            }
            catch (Exception e)
            {
                handleException(e, sessionToken);
            }
            return bIsAlive;
        }

        /// <summary>
        /// Electronic Permission: client calls to server to read non-element permissions (users, workset and editing request)
        /// </summary>
        /// <param name="sessionToken">model session token</param>
        /// <param name="userTable">User Table</param>
        /// <param name="worksetCheckoutRecords">Worksets Records</param>
        /// <param name="requestsPack"> editing request packs</param>
        /// <returns>True if session successed</returns>
        public static bool readAllNonElementPermissions(ServiceModelSessionToken sessionToken,
                                                     out UserTable userTable,
                                                     out List<PermissionRecord> worksetCheckoutRecords,
                                                     out RequestsPack requestsPack)
        {
            userTable = null;
            worksetCheckoutRecords = null;
            requestsPack = null;
            bool retVal = false;
            Retry.delBoolSTUViooo<ServiceModelSessionToken, UserTable, List<PermissionRecord>, RequestsPack> m_delBoolSTUViooo;
            try
            {
                try
                {
                    m_delBoolSTUViooo = DataStoragePermissionsClientImplementation.readAllNonElementPermissionsBuffered;
                    // Same buffered-then-streamed fallback as for element updates, but with no
                    // local cache check before it.
                    retVal = Retry.RetBoolFourDiffParamIOOO<ServiceModelSessionToken, UserTable, List<PermissionRecord>, RequestsPack>(
                                                    m_delBoolSTUViooo, sessionToken, out userTable, out worksetCheckoutRecords, out requestsPack);
                }
                catch (QuotaExceededException)
                {
                    DataStorageClientUtils.LogMessage(
                        "Using streamed proxy instead of buffered"
                    );
                    m_delBoolSTUViooo = DataStoragePermissionsClientImplementation.readAllNonElementPermissionsStreamed;
                    retVal = Retry.RetBoolFourDiffParamIOOO<ServiceModelSessionToken, UserTable, List<PermissionRecord>, RequestsPack>(
                                                    m_delBoolSTUViooo, sessionToken, out userTable, out worksetCheckoutRecords, out requestsPack);
                }
            }
            catch (Exception e)
            {
                userTable = null;
                worksetCheckoutRecords = null;
                requestsPack = null;
                handleException(e, sessionToken);
            }
            return retVal;
        }


        /// <summary>
        /// Electronic Permission: client calls to server to read the updated non-element permissions
        /// </summary>
        /// <param name="sessionToken">model session token</param>
        /// <param name="localTransId">latest transaction in the client</param>
        /// <param name="localModelVersion">latest model version</param>
        /// <param name="permissionUpdates">The updated permissions from per/user, per/workset and editing requests.</param>
        /// <param name="latestTransId">the newest transaction Id from reading the permissions from the server.</param>
        /// <returns>True if session successed</returns>
        public static bool readAllPermissionsUpdates(ServiceModelSessionToken sessionToken,
                                                  PermissionsTransactionId localTransId,
                                                  ModelVersion localModelVersion,
                                                  out PermissionsUpdatesExt permissionUpdates,
                                                  out PermissionsTransactionId latestTransId)
        {
            bool retVal = false;
            try
            {
                // This call bypasses Retry, so any transient fault reaches the catch on the first
                // attempt.
                retVal = DataStoragePermissionsClientImplementation.readAllPermissionsUpdates(sessionToken, localTransId, localModelVersion, out permissionUpdates, out latestTransId);
            }
            catch (Exception e)
            {
                // Nulled before any handler runs, because the conversions below can throw out of
                // the catch.
                permissionUpdates = null;
                latestTransId = null;
                if (!DataStorageExceptionHandlerUtility.HandleAdminLockDBException(e) &&
                    !DataStorageExceptionHandlerUtility.HandleAdminLockBusyException(e))
                {
                    // Contention and lock-busy are both rethrown as ServerModelLockBusyException,
                    // matching commitPermissions. If the admin-lock handlers claim the fault,
                    // these conversions are skipped, but the fault still goes through the
                    // permission handlers below.
                    if (DataStorageExceptionHandlerUtility.IsModelLockDBContentionException(e))
                    {
                        throw new ServerModelLockBusyException("Converted from model lock db contention exception",
                                                       e);
                    }

                    // Lock busy is converted only when the model-lock-DB handler did not claim the
                    // fault.
                    if (!DataStorageExceptionHandlerUtility.HandleModelLockDBException(e) && DataStorageExceptionHandlerUtility.IsModelLockBusyException(e))
                    {
                            throw new ServerModelLockBusyException("Converted from model lock busy exception", e);
                    }
                }

                // Reached for admin-lock faults and for faults that were not converted.
                // Permission-specific handling comes first, then the general chain.
                if (!DataStorageExceptionHandlerUtility.HandlePermissionsRelatedException(e))
                {
                    handleException(e, sessionToken);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Electronic Permission: client calls to server to write the non-element permissions
        /// </summary>
        /// <param name="sessionToken">model session token</param>
        /// <param name="userTable">latest User Table</param>
        /// <param name="worksetCheckoutRecords">latest Worksets Records</param>
        /// <param name="requestsPack"> latest editing request packs</param>
        public static void writeAllNonElementPermissions(ServiceModelSessionToken sessionToken,
                                                         UserTable userTable,
                                                         List<PermissionRecord> worksetCheckoutRecords,
                                                         RequestsPack requestsPack)
        {
            try
            {
                // Users, worksets and requests are sent together in one retried call, each as a
                // full set.
                Retry.ActWith4Params<ServiceModelSessionToken, UserTable, List<PermissionRecord>, RequestsPack>(
                    DataStoragePermissionsClientImplementation.writeAllNonElementPermissions, sessionToken, userTable, worksetCheckoutRecords, requestsPack);
            }
            catch (Exception e)
            {
                handleException(e, sessionToken);
            }
        }
    }
}
