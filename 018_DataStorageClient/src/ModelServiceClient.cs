/*
 * Forwards each model-service operation to ModelServiceClientImplementation through one shared
 * Retry instance, first opening a scoped retry policy with a using declaration that is disposed
 * when the method returns. Operations that contend for model access (begin read and write, commit,
 * permission changes, element checkout) use PatientOperationRetry with
 * ModelAccessContentionRetryAlgo. Data transfer and statistics calls use HostFailoverRetry keyed
 * by the model identity. The access token from BeginReadData feeds ReadData and EndReadData, and
 * the token from BeginWriteData feeds WriteData and then either CommitWriteData or AbortWriteData.
 * readAllPermissionsUpdates picks a normal or stream proxy and retries once with the stream proxy
 * after a quota failure.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Message;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Model;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.SessionToken;
using DataStorageClient.Exceptions;

namespace DataStorageClient {
    public class ModelServiceClient {
        /// <summary>
        /// Shared by every method; both constructors build it the same way, and each call's retry
        /// scope is constructed around it.
        /// </summary>
        private Retry mRetry;
        /// <summary>
        /// Stays null when the parameterless constructor is used; it is handed unchanged to every
        /// ModelAccessContentionRetryAlgo this class creates.
        /// </summary>
        private DataStorageServices.CentralLockedCallBackWrapper mCentralLockedCallBackWrapper;

        /// <summary>
        /// Leaves mCentralLockedCallBackWrapper null, so contention algorithms receive null for the
        /// callback.
        /// </summary>
        public ModelServiceClient() {
            this.mRetry = new Retry(new GeneralRetryAlgo(1u), true);
        }

        public ModelServiceClient(DataStorageServices.CentralLockedCallBackWrapper centralLockedCallBackWrapper) {
            this.mCentralLockedCallBackWrapper = centralLockedCallBackWrapper;
            this.mRetry = new Retry(new GeneralRetryAlgo(1u), true);
        }

        /// <summary>
        /// Returns the resource info and metadata pairs, and passes out the access token that later
        /// ReadData and EndReadData calls need. Unlike BeginWriteData, its contention algorithm is
        /// not given a host failover algorithm.
        /// </summary>
        public List<KeyValuePair<ModelDataResourceInfo, ModelDataResourceMetadata>> BeginReadData(ServiceModelSessionToken serviceModelSessionToken, ModelVersion localModelVersion, out ModelDataAccessToken dataAccessToken, out bool bPossibleConflictsExist) {
            using PatientOperationRetry retryScope = new(mRetry, new ModelAccessContentionRetryAlgo(serviceModelSessionToken, "BeginReadData", mCentralLockedCallBackWrapper));
            // The named generic delegate type fixes the list element type and the two out
            // parameters, so the method group matches the RetGenericListFourDiffParamIIOO
            // overload.
            Retry.delGenericListSTUiioo<KeyValuePair<ModelDataResourceInfo, ModelDataResourceMetadata>, ServiceModelSessionToken, ModelVersion, ModelDataAccessToken, bool> del = ModelServiceClientImplementation.BeginReadData;
            return mRetry.RetGenericListFourDiffParamIIOO(del, serviceModelSessionToken, localModelVersion, out dataAccessToken, out bPossibleConflictsExist);
        }

        /// <summary>
        /// Reads one resource into the local file path under the token from BeginReadData; host
        /// failover is the only scoped policy here.
        /// </summary>
        public void ReadData(ServiceModelSessionToken serviceModelSessionToken, ModelDataAccessToken dataAccessToken, ModelDataResourceInfo resourceInfoToRead, string strLocalDataFile) {
            using HostFailoverRetry retryScope = new HostFailoverRetry(mRetry, new HostFailoverRetryAlgo(serviceModelSessionToken.ModelIdentity));
            mRetry.ActWith4Params(ModelServiceClientImplementation.ReadData, serviceModelSessionToken, dataAccessToken, resourceInfoToRead, strLocalDataFile);
        }

        /// <summary>
        /// The only method that opens no retry scope before calling through mRetry.
        /// </summary>
        public void EndReadData(ServiceModelSessionToken serviceModelSessionToken, ModelDataAccessToken dataAccessToken) {
            mRetry.ActWith2Params(ModelServiceClientImplementation.EndReadData, serviceModelSessionToken, dataAccessToken);
        }

        /// <summary>
        /// The contention algorithm wraps a HostFailoverRetryAlgo, so this call gets both a
        /// contention policy and a host failover policy.
        /// </summary>
        public ModelDataAccessToken BeginWriteData(ServiceModelSessionToken serviceModelSessionToken, ModelVersion modelVersion) {
            using PatientOperationRetry retryScope = new(mRetry, new ModelAccessContentionRetryAlgo(serviceModelSessionToken, "BeginWriteData", new HostFailoverRetryAlgo(serviceModelSessionToken.ModelIdentity), mCentralLockedCallBackWrapper));
            return mRetry.FuncWith2Params(ModelServiceClientImplementation.BeginWriteData, serviceModelSessionToken, modelVersion);
        }

        /// <summary>
        /// Sends one local file for the given resource id under the write token; host failover
        /// scope only, like ReadData.
        /// </summary>
        public void WriteData(ServiceModelSessionToken serviceModelSessionToken, ModelDataAccessToken dataAccessToken, ModelDataResourceId ResourceIdToWrite,
            ModelDataResourceWriteAction modelDataResourceWriteAction, string strLocalDataFile, string modelDataResourceFileName) {

            using HostFailoverRetry retryScope = new HostFailoverRetry(mRetry, new HostFailoverRetryAlgo(serviceModelSessionToken.ModelIdentity));
            mRetry.ActWith6Params(ModelServiceClientImplementation.WriteData, serviceModelSessionToken, dataAccessToken, ResourceIdToWrite, modelDataResourceWriteAction, strLocalDataFile, modelDataResourceFileName);
        }

        /// <summary>
        /// Ends a write session started by BeginWriteData without committing it.
        /// </summary>
        public void AbortWriteData(ServiceModelSessionToken serviceModelSessionToken, ModelDataAccessToken dataAccessToken) {
            using HostFailoverRetry retryScope = new HostFailoverRetry(mRetry, new HostFailoverRetryAlgo(serviceModelSessionToken.ModelIdentity));
            mRetry.ActWith2Params(ModelServiceClientImplementation.AbortWriteData, serviceModelSessionToken, dataAccessToken);
        }

        /// <summary>
        /// Commits the session with the new local version and comment. Like BeginWriteData, it
        /// nests host failover inside the contention algorithm and returns the resulting
        /// ModelIdentity.
        /// </summary>
        public ModelIdentity CommitWriteData(ServiceModelSessionToken serviceModelSessionToken, ModelDataAccessToken dataAccessToken, ModelVersion localNewModelVersion, string strComment) {
            using PatientOperationRetry retryScope = new(mRetry, new ModelAccessContentionRetryAlgo(serviceModelSessionToken, "CommitWriteData", new HostFailoverRetryAlgo(serviceModelSessionToken.ModelIdentity), mCentralLockedCallBackWrapper));
            return mRetry.FuncWith4Params(ModelServiceClientImplementation.CommitWriteData, serviceModelSessionToken, dataAccessToken, localNewModelVersion, strComment);
        }

        /// <summary>
        /// Passes the two flags through unchanged; the dedicated delegate type selects the matching
        /// Retry overload.
        /// </summary>
        public ServerStatisticsResponseMessage GatherServerStatistics(ServiceModelSessionToken serviceModelSessionToken, bool forceCollection, bool clearLog) {
            using HostFailoverRetry retryScope = new HostFailoverRetry(mRetry, new HostFailoverRetryAlgo(serviceModelSessionToken.ModelIdentity));
            Retry.delServerStatisticsResponseMessageSTUiii<ServiceModelSessionToken, bool, bool> del = ModelServiceClientImplementation.GatherServerStatistics;
            return mRetry.RetServerStatisticsResponseMessageParamIII(del, serviceModelSessionToken, forceCollection, clearLog);
        }

        /// <summary>
        /// This method and the next two share one pattern: a contention scope named after the
        /// operation, then a four-argument call based on the local version and base permissions
        /// transaction id.
        /// </summary>
        public PermissionsUpdateData RelinquishPermissions(ServiceModelSessionToken serviceModelSessionToken, ModelVersion localModelVersion,
            PermissionsTransactionId basePermTransactionId, RelinquishPermissionsOperationData relinquishPermissionsData) {
            using PatientOperationRetry retryScope = new(mRetry, new ModelAccessContentionRetryAlgo(serviceModelSessionToken, "RelinquishPermissions", mCentralLockedCallBackWrapper));
            return mRetry.FuncWith4Params(ModelServiceClientImplementation.RelinquishPermissions, serviceModelSessionToken, localModelVersion, basePermTransactionId, relinquishPermissionsData);
        }

        public PermissionsWorksetsUpdateData CheckoutAndRelinquishWorksets(ServiceModelSessionToken serviceModelSessionToken, ModelVersion localModelVersion, PermissionsTransactionId basePermTransactionId, CheckoutAndRelinquishWorksetsData worksetsData) {
            using PatientOperationRetry retryScope = new(mRetry, new ModelAccessContentionRetryAlgo(serviceModelSessionToken, "CheckoutAndRelinquishWorksets", mCentralLockedCallBackWrapper));
            return mRetry.FuncWith4Params(ModelServiceClientImplementation.CheckoutAndRelinquishWorksets, serviceModelSessionToken, localModelVersion, basePermTransactionId, worksetsData);
        }

        public PermissionsRequestsUpdateData GrantDenyRetractEditingRequests(ServiceModelSessionToken serviceModelSessionToken, ModelVersion localModelVersion, PermissionsTransactionId basePermTransactionId, EditingRequestsData requestsData) {
            using PatientOperationRetry retryScope = new(mRetry, new ModelAccessContentionRetryAlgo(serviceModelSessionToken, "GrantDenyRetractEditingRequests", mCentralLockedCallBackWrapper));
            return mRetry.FuncWith4Params(ModelServiceClientImplementation.GrantDenyRetractEditingRequests, serviceModelSessionToken, localModelVersion, basePermTransactionId, requestsData);
        }

        /// <summary>
        /// With noWaitOnContention true, no contention scope is opened, so the call runs on mRetry
        /// alone.
        /// </summary>
        public Result.ReadAllPermissionsUpdatesResult readAllPermissionsUpdates(ServiceModelSessionToken sessionToken, PermissionsTransactionId localTransId, ModelVersion localModelVersion, bool useCacheProxy = true, bool noWaitOnContention = false) {
            bool useStreamProxy = false;
            // A local transaction id that is not yet valid goes straight to the stream proxy. For
            // example, TransactionId.Invalid sets useStreamProxy true, and the quota fallback
            // below can then never apply.
            if (localTransId.PermssionsIdentity.IdentityGUID == GUIDValue.Invalid || localTransId.TransactionId == TransactionId.Invalid) {
                useStreamProxy = true;
            }

            // The lambda captures the useStreamProxy variable itself rather than its value, so
            // setting it in the catch block changes what the second call sends.
            Func<Result.ReadAllPermissionsUpdatesResult> readUpdatesFunc = delegate {
                using PatientOperationRetry retryScope = !noWaitOnContention ? new PatientOperationRetry(mRetry, new ModelAccessContentionRetryAlgo(sessionToken, "readAllPermissionsUpdates", mCentralLockedCallBackWrapper)) : null;
                return mRetry.FuncWith5Params(ModelServiceClientImplementation.readAllPermissionsUpdates, sessionToken, localTransId, localModelVersion, useStreamProxy, useCacheProxy);
            };

            try {
                return readUpdatesFunc();
            }
            catch (ServerCommunicationException ex) {
                // Falls back only when the stream proxy was not already in use and the
                // communication failure wraps a QuotaExceededException. The second attempt is not
                // guarded, so any failure from it propagates.
                if (!useStreamProxy && (ex.InnerException != null) && ex.InnerException is QuotaExceededException) {
                    useStreamProxy = true;
                    // Using Stream proxy
                    return readUpdatesFunc();
                }
                else {
                    // Rethrows with the original stack for any other communication failure, or
                    // when the stream proxy already failed.
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the implementation's bool result and passes out the updated checkout data. The
        /// delegate has one bool type argument for both bPreCheckout and bPlaceRequest, so six type
        /// arguments cover seven values.
        /// </summary>
        public bool checkoutElements(ServiceModelSessionToken serviceModelSessionToken, PermissionsTransactionId basePermTransactionId,
            List<KingElementSnapshot> toCheckoutElements, bool bPreCheckout, bool bPlaceRequest, ModelVersion localModelVersion, out PermissionsElementCheckoutUpdateData permissionsUpdateData) {
            using PatientOperationRetry retryScope = new(mRetry, new ModelAccessContentionRetryAlgo(serviceModelSessionToken, "checkoutElements", mCentralLockedCallBackWrapper));
            Retry.delBoolSTUVVWXiiiiiio<ServiceModelSessionToken, PermissionsTransactionId, List<KingElementSnapshot>, bool, ModelVersion, PermissionsElementCheckoutUpdateData> del = ModelServiceClientImplementation.checkoutElements;
            return mRetry.RetBoolSixDiffParamIIIIIIO(del, serviceModelSessionToken, basePermTransactionId, toCheckoutElements, bPreCheckout, bPlaceRequest, localModelVersion, out permissionsUpdateData);
        }
    }
}
