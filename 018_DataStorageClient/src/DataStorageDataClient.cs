using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Collections;
using System.ServiceModel;
using System.Collections.Generic;

using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Locks;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.System;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Model;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Message;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.ServiceContract.Data;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.SessionToken;
using Autodesk.RevitServer.Enterprise. Common.ClientServer.ServiceContract.Local;

using DataStorageClient.Exceptions;

namespace DataStorageClient
{
    /// <summary>
    /// Static facade over DataStorageDataClientImplementation. Every public call runs through a
    /// Retry object and turns failures into a default return value (false, null, 0, ERR_LOCK and
    /// the like) or an exception raised by the handlers.
    /// </summary>
    public static class DataStorageDataClient
    {
        /// <summary>
        /// Exception handler and retry sitting on top of DataStorageDataClientImplementation
        /// </summary>
		private static Retry m_retryObj = null;

		/// <summary>
		/// Lazily created retry shared by the calls that don't build their own. It is not
		/// thread-guarded, so two first callers may each create one. The setter lets the shared
		/// instance be swapped.
		/// </summary>
		private static Retry Retry
		{
			get
			{
				if (m_retryObj == null)
				{
					m_retryObj = new Retry(new GeneralRetryAlgo(1), isForDataStorageModuleOnly: false);
				}

				return m_retryObj;
			}

			set
			{
				m_retryObj = value;
			}
		}
		
        /// <summary>
        /// Sorts a failure into one category. The first handler that returns true wins, so the
        /// order of the chain decides which category an exception that fits several falls into.
        /// </summary>
        private static void handleException(Exception e, ServiceSessionToken sessionToken)
        {
            // Only a model-scoped token carries the model identity that
            // HandleModelMissingException receives. Any other token, or null, passes null instead.
            ServiceModelSessionToken serviceModelToken = null;
            if (sessionToken != null && sessionToken is ServiceModelSessionToken)
            {
                serviceModelToken = sessionToken as ServiceModelSessionToken;
            }
            
            // Rethrown before the chain so no handler can turn a skipped command into a default
            // return value.
            if (e is ServerCommandSkippedException)
            {
                throw e;
            }

            // Throw the 'non RVTEnterprisException' other than 'ServerCommandSkippedException'
            if (DataStorageExceptionHandlerUtility.HandleServiceCommunicationException(e))
            {
                // Customer error from service
            }
            else
            if (DataStorageExceptionHandlerUtility.HandleModelMissingException(e, serviceModelToken))
            {
                // Customer error from service
            }
            else
            if (DataStorageExceptionHandlerUtility.HandleModelCorruptedException(e))
            {
                // Customer error from service
            }
            else
            if (DataStorageExceptionHandlerUtility.HandleModelLockAbortedException(e))
            {
                // Customer error from service
            }
            else
            if (DataStorageExceptionHandlerUtility.HandleModelIncompatibleOldVersionException(e))
            {
                // Customer error from service
            }
            else
            if (DataStorageExceptionHandlerUtility.HandleAuthorizationException(e))
            {
                // Customer error from service
            }
			else
			if (DataStorageExceptionHandlerUtility.HandleIncompatibleOverwritten(e))
			{
				// Customer error from service
			}
			else
			if (DataStorageExceptionHandlerUtility.HandleServerLowDiskSpaceException(e))
			{
				// Customer error from service
			}
			else
			if (DataStorageExceptionHandlerUtility.HandleServiceDataException(e))
			{
				// Customer error from service
			}
			else
			{
                // Others can only be from service inside, our bug
                DataStorageExceptionHandlerUtility.HandleServiceInsideException(e);
            }
        }

        // Delete a file from the remote server
        public static bool DeleteFile(ServiceModelSessionToken sessionToken, string strFileToDelete)
        {
            // The token is dereferenced inside the try, so a null token ends up in handleException
            // and the method returns false.
            try
            {
                // Each call builds its own host-failover retry bound to this model's identity,
                // rather than using the shared general retry.
                Retry retryObj = new Retry(new HostFailoverRetryAlgo(sessionToken.ModelIdentity), isForDataStorageModuleOnly: false);
                return retryObj.FuncWith2Params(DataStorageDataClientImplementation.DeleteFile, sessionToken, strFileToDelete);
            }
            catch (Exception e)
            {
                handleException(e, sessionToken);
                return false;
            }
         }

        // Upload a file from one location to a remote server
        public static bool UploadFile(ServiceModelSessionToken sessionToken, string strLocalSrcFile, string strServerDestFile)
        {
            try
            {
                Retry retryObj = new Retry(new HostFailoverRetryAlgo(sessionToken.ModelIdentity), isForDataStorageModuleOnly: false);
                return retryObj.FuncWith3Params(DataStorageDataClientImplementation.UploadFile, sessionToken, strLocalSrcFile, strServerDestFile);
            }
            catch (Exception e)
            {
                // Some calls (esp in the Server Console) don't always have admin to do permissions.
                // This is OK because the loss of permissions on server has no implications.
                // If we blow up, the Server console fails to load which hinders its ability to open and configure the permissions.
                if (Path.GetFileName(strServerDestFile).StartsWith("ElementPermissions", StringComparison.InvariantCultureIgnoreCase))
                {
                    // ElementPermissions files go to the permissions client's handler. A failure
                    // there must not stop the Server Console from loading.
                    DataStoragePermissionsClient.handleException(e, sessionToken);
                }
                else
                {
                    // Every other file goes through the general classification, and the method
                    // returns false.
                    handleException(e, sessionToken);
                }
                return false;
            }
        }

        // Download a file from the server to a local location
        public static bool DownloadFile(ServiceModelSessionToken sessionToken, string strServerSrcFile, string strLocalDestFile, EpisodeGuid creationDate)
        {
            try
            {
                Retry retryObj = new Retry(new HostFailoverRetryAlgo(sessionToken.ModelIdentity), isForDataStorageModuleOnly: false);
                return retryObj.FuncWith4Params(DataStorageDataClientImplementation.DownloadFile, sessionToken, strServerSrcFile, strLocalDestFile, creationDate);
            }
            catch (Exception e)
            {
                // Some calls (esp in the Server Console) don't always have admin to do permissions.
                // This is OK because the loss of permissions on server has no implications.
                // If we blow up, the Server console fails to load which hinders its ability to open and configure the permissions.
                if (Path.GetFileName(strServerSrcFile).StartsWith("ElementPermissions", StringComparison.InvariantCultureIgnoreCase))
                {
                    DataStoragePermissionsClient.handleException(e, sessionToken);
                }
                else
                {
                    // Same routing rule as UploadFile, keyed on the source file name.
                    handleException(e, sessionToken);
                }
                return false;
            }
        }
		
		// Download multiple files, use dedicated proxy for the downloads
		public static bool DownloadFileWithPrivateProxy(ServiceModelSessionToken token, string sourceFile, string destFile, EpisodeGuid creationDate)
		{
			try
			{
                Retry retryObj = new Retry(new HostFailoverRetryAlgo(token.ModelIdentity), isForDataStorageModuleOnly: false);
                return retryObj.FuncWith4Params(DataStorageDataClientImplementation.DownloadFileWithPrivateProxy, token, sourceFile, destFile, creationDate);
			}
			catch (Exception e)
			{
				handleException(e, token);
				return false;
			}
		}

        // List the Folder and Models
        public static bool ListSubFoldersAndModels(ServiceSessionToken sessionToken, string targetNode, string relativeFolderPath,
                                                   out ArrayList subFolderList, out ArrayList modelList)
        {
            // Out parameters are cleared first so the caller never sees stale lists.
            subFolderList = null;
            modelList = null;
            try
            {
				Retry.delBoolSTTUUiiioo<ServiceSessionToken, string, ArrayList> del = DataStorageDataClientImplementation.ListSubFoldersAndModels;
				return Retry.RetBoolThreeDiffParamIIIOO(del, sessionToken, targetNode, relativeFolderPath, out subFolderList, out modelList);
            }
            catch (Exception e)
            {
                // Cleared again because a failed call may already have assigned one list before
                // throwing.
                subFolderList = null;
                modelList = null;
                handleException(e, sessionToken);
                return false;
            }
        }

        // Get model data
        public static ValidationStatus GetListOfModelDataFilesWithoutLocking(ServiceModelSessionToken sessionToken,
                                                                 out ArrayList modelDataFiles)
        {
            // Stays Invalid when the call throws and the handlers return.
            ValidationStatus retStatus = ValidationStatus.Invalid;
            modelDataFiles = null;
            try
            {
                Retry.delValStatSTio<ServiceModelSessionToken, ArrayList> del = DataStorageDataClientImplementation.GetListOfModelDataFilesWithoutLocking;
                retStatus = Retry.RetValidationStatusTwoDiffParamIO(del, sessionToken, out modelDataFiles);
            }
            catch (Exception e)
            {
                handleException(e, sessionToken);
            }

            return retStatus;
        }

        // Check model exist
		public static bool ModelExists(ServiceModelSessionToken sessionToken)
		{
			try
			{
                return Retry.FuncWith1Params(DataStorageDataClientImplementation.ModelExists, sessionToken);
			}
            catch (ServerModelMissingException) // From service side
            {
                return false;
            }
			catch (Exception e)
			{
				handleException(e, sessionToken);
				return false;
			}
		}

		// Check model exist
		public static bool ModelExists(ServiceSessionToken sessionToken, string targetNode, string strModelPath)
		{
			try
			{
                return Retry.FuncWith3Params(DataStorageDataClientImplementation.ModelExists, sessionToken, targetNode, strModelPath);
			}
			catch (ServerModelMissingException) // From service side
			{
				return false;
			}
			catch (Exception e)
			{
				handleException(e, sessionToken);
				return false;
			}
		}

        // Check model exist through model string and service token
        public static bool ModelExists(ServiceModelSessionToken sessionToken, string targetNode)
        {
            try
            {
                return Retry.FuncWith2Params(DataStorageDataClientImplementation.ModelExists, sessionToken, targetNode);
            }
            catch (ServerModelMissingException) // From service side
            {
                return false;
            }
            catch (Exception e)
            {
                handleException(e, sessionToken);
                return false;
            }
        }

        public static bool FolderExists(ServiceSessionToken sessionToken, string targetNode, string strFolderPath)
        {
            try
            {
                return Retry.FuncWith3Params(DataStorageDataClientImplementation.FolderExists, sessionToken, targetNode, strFolderPath);
            }
            catch (FaultException<ArgumentFault>)
            {
                return false;
            }
            catch (Exception e)
            {
                handleException(e, sessionToken);
                return false;
            }
        }

		// Invoke when archiving a model to check if two RAS clients are open on the same server.
		// Return false on exception.
		public static bool MultipleRevitApplicationsAreOpen()
		{
			try
			{
				Process currentProcess = Process.GetCurrentProcess();
				// Counts other processes with the same name in the same user session; the current
				// process is excluded by Id. Processes in other sessions are ignored.
				return (from it in Process.GetProcessesByName(currentProcess.ProcessName)
						where it.SessionId == currentProcess.SessionId && it.Id != currentProcess.Id
						select it).Any();
			}
			catch (Exception e)
			{
				// No session token is involved here, so null is passed.
				handleException(e, null);
				return false;
			}
		}

        // Query for LatestModelVersion through model string and service token
        public static VersionNumber LatestModelVersion(ServiceModelSessionToken sessionToken)
        {
            // Default response used only if the retry call returns normally. On failure a fresh
            // VersionNumber is returned instead.
            LatestModelVersionResponseMessage response = new LatestModelVersionResponseMessage();
            LatestModelVersionRequestMessage requestMsg = new LatestModelVersionRequestMessage();
            requestMsg.SessionToken = sessionToken;

            try
            {
                response = Retry.FuncWith1Params(DataStorageDataClientImplementation.LatestModelVersion, requestMsg);
            }
            catch (Exception e)
            {
                handleException(e, sessionToken);
                return new VersionNumber();
            }
            return response.Version;
        }

        // Query for LatestStreamVersion through stream name and service token
        public static VersionNumber LatestStreamVersion(ServiceModelSessionToken sessionToken, string strStreamName)
        {
            // An unset VersionNumber is the value returned on failure.
            VersionNumber version = new VersionNumber();

            try
            {
                version = Retry.FuncWith2Params(DataStorageDataClientImplementation.LatestStreamVersion, sessionToken, strStreamName);
            }
            catch (Exception e)
            {
                handleException(e, sessionToken);
                return new VersionNumber();
            }
            return version;
        }

        // Get file or folder size
        public static ulong GetSize(ServiceModelSessionToken sessionToken, string strFilePath)
        {
            try
            {
                GetSizeRequestMessage request = new GetSizeRequestMessage();
                request.SessionToken = sessionToken;
                request.strFilePath = strFilePath;

                Retry retryObj = new Retry(new HostFailoverRetryAlgo(sessionToken.ModelIdentity), isForDataStorageModuleOnly: false);
                GetSizeResponseMessage response = new GetSizeResponseMessage();
                response = retryObj.FuncWith1Params(DataStorageDataClientImplementation.GetSize, request);
                return response.size;
            }
            catch (Exception e)
            {
                handleException(e, sessionToken);
                // A size of 0 is returned on failure, so it can't be told apart from an empty
                // file.
                return (ulong)0;
            }
        }
       
        // Check valid server model path
        public static bool IsValidServerModelPath(ServiceSessionToken sessionToken, string targetNode, string strModelPath)
        {
            try
            {
                return Retry.FuncWith3Params(DataStorageDataClientImplementation.IsValidServerModelPath, sessionToken, targetNode, strModelPath);
            }
            catch (Exception e)
            {
                handleException(e, sessionToken);
                return false;
            }
        }

		// Identify ModelString and return ModelIdentity
		// Model Id replaces ModelString used in this method, if successufully identified, return the ModelIdentity, otherwise null
        public static ModelIdentity IdentifyModel(ServiceSessionToken sessionToken, string targetNode, string modelPath, bool bUsedForAccess)
        {
            try
            {
				// The cached host node is checked before the identify request is sent to it.
				NodeInfoManager.Instance.ValidateCachedHostNode(targetNode);
				return Retry.FuncWith4Params(DataStorageDataClientImplementation.IdentifyModel, sessionToken, targetNode, modelPath, bUsedForAccess);
			}
			catch (Exception e)
            {
                handleException(e, sessionToken);
                // Null means the model was not identified.
                return null;
            }
        }

        // Locate specified model
		public static ModelLocation LocateModel(ServiceModelSessionToken sessionToken)
		{
		   try
			{
				return Retry.FuncWith1Params(DataStorageDataClientImplementation.LocateModel, sessionToken);
			}
			catch (Exception e)
			{
				handleException(e, sessionToken);
				return null;
			}
		}
		
		/// <summary>
		/// Lock-specific classification. Only DB contention changes the result, to LOCK_BUSY, so
		/// callers can retry later. Every other handled case leaves the status at ERR_LOCK.
		/// </summary>
		private static void handleLockDataException(Exception e, ref LockStatus lockStatus)
		{
			if (DataStorageExceptionHandlerUtility.HandleAdminLockDBException(e))
			{
				// Customer error from service
			}
			else
			if (DataStorageExceptionHandlerUtility.HandleAdminLockBusyException(e))
			{
				// Customer error from service
			}
			else
			if (DataStorageExceptionHandlerUtility.IsModelLockDBContentionException(e))
			{
				// Contention is reported as a busy lock, not as an error.
				lockStatus = LockStatus.LOCK_BUSY;
			}
			else
			if (DataStorageExceptionHandlerUtility.HandleModelLockDBException(e))
			{
				// Customer error from service
			}
			else
			if (DataStorageExceptionHandlerUtility.HandleAuthorizationException(e))
			{
				// Customer error from service
			}
			else
			{
				// Others can only be from service inside, our bug
				handleException(e, null);
			}
		}
        
        // Lock Data until unlocking explicitly
		public static LockStatus LockData(ServiceModelSessionToken sessionToken, uint lockOptions, ModelVersion localModelVersion, out EpisodeGuid creationDate)
		{
            // ERR_LOCK is returned unless the call succeeds or the failure is contention.
            LockStatus retStatus = LockStatus.ERR_LOCK;
			// Assigned first because an out parameter must be set on every path, including
			// failures.
			creationDate = null;

			try
			{
				Retry.delLockStatusSTUV<ServiceModelSessionToken, uint, ModelVersion, EpisodeGuid> del = DataStorageDataClientImplementation.LockData;
				retStatus = Retry.RetLockStatusFourDiffParamIIIO(del, sessionToken, lockOptions, localModelVersion, out creationDate);
			}
			catch (Exception e)
			{
				handleLockDataException(e, ref retStatus);
			}
            return retStatus;
		}

		// Lock Data Remote
		public static LockStatus LockData(ServiceModelSessionToken sessionToken, uint lockOptions, ModelVersion localModelVersion, out EpisodeGuid creationDate, string localServer)
		{
			// Set before the branch so the out parameter is assigned even if the delegated
			// overload is taken.
			creationDate = null;
			// A null or empty localServer means a local lock, which is handled by the
			// four-argument overload.
			if (string.IsNullOrEmpty(localServer))
			{
				return LockData(sessionToken, lockOptions, localModelVersion, out creationDate);
			}

			LockStatus retStatus = LockStatus.ERR_LOCK;
			try
			{
				Retry.delLockStatusRSTUV<ServiceModelSessionToken, uint, string, ModelVersion, EpisodeGuid> del = DataStorageDataClientImplementation.LockData;
				retStatus = Retry.RetLockStatusFiveDiffParamIIIIO(del, sessionToken, lockOptions, localServer, localModelVersion,
                                                                     out creationDate);
			}
			catch (Exception e)
			{
				handleLockDataException(e, ref retStatus);
			}
			return retStatus;
		}

		/// <summary>
		/// Same order as the lock handler, but contention is swallowed and the status stays
		/// ERR_LOCK rather than LOCK_BUSY.
		/// </summary>
		private static void handleUnlockDataException(Exception e)
		{
			if (DataStorageExceptionHandlerUtility.HandleAdminLockDBException(e))
			{
				// Customer error from service
			}
			else
			if (DataStorageExceptionHandlerUtility.IsModelLockDBContentionException(e))
			{
				// do nothing
			}
			else
			if (DataStorageExceptionHandlerUtility.HandleModelLockDBException(e))
			{
				// Customer error from service
			}
			else
			if (DataStorageExceptionHandlerUtility.HandleAuthorizationException(e))
			{
				// Customer error from service
			}
			else
			{
				// Others can only be from service inside, our bug
				handleException(e, null);
			}
		}

		// Unlock the data
		public static LockStatus UnlockData(ServiceModelSessionToken sessionToken)
        {
            LockStatus retStatus = LockStatus.ERR_LOCK;

			// Each unlock gets its own retry object so the patient contention algorithm is
			// attached only to this operation.
			Retry retryObj = new Retry(new GeneralRetryAlgo(1), isForDataStorageModuleOnly: false);
			// The patient retry is active only inside this using block and is released when the
			// block ends, whether the call succeeds or fails.
			using (new PatientOperationRetry(retryObj, new ModelLockDBContentionRetryAlgo(sessionToken, "data")))
			{
				try
				{
					retStatus = retryObj.FuncWith1Params(DataStorageDataClientImplementation.UnlockData, sessionToken);
				}
				catch (Exception e)
				{
					handleUnlockDataException(e);
				}
			}
			
			return retStatus;
		}

		public static LockStatus UnlockData(ServiceModelSessionToken sessionToken, string localServer)
		{
			// A null or empty localServer falls back to the local unlock.
			if (string.IsNullOrEmpty(localServer))
			{
				return UnlockData(sessionToken);
			}

			LockStatus retStatus = LockStatus.ERR_LOCK;

			Retry retryObj = new Retry(new GeneralRetryAlgo(1), isForDataStorageModuleOnly: false);
			using (new PatientOperationRetry(retryObj, new ModelLockDBContentionRetryAlgo(sessionToken, "data")))
			{
				try
				{
					retStatus = retryObj.FuncWith2Params(DataStorageDataClientImplementation.UnlockData, sessionToken, localServer);
				}
				catch (Exception e)
				{
					handleUnlockDataException(e);
				}
			}

			return retStatus;
		}

		// Check the data locked status
		public static bool IsDataLocked(ServiceModelSessionToken sessionToken)
		{
			// Same patient-retry setup as UnlockData.
			Retry retryObj = new Retry(new GeneralRetryAlgo(1), isForDataStorageModuleOnly: false);
			using (new PatientOperationRetry(retryObj, new ModelLockDBContentionRetryAlgo(sessionToken, "data")))
			{
				try
				{
					return retryObj.FuncWith1Params(DataStorageDataClientImplementation.IsDataLocked, sessionToken);
				}
				catch (Exception e)
				{
					if (DataStorageExceptionHandlerUtility.HandleAdminLockDBException(e))
					{
						// Customer error from service
					}
					else
					if (DataStorageExceptionHandlerUtility.IsModelLockDBContentionException(e))
					{
						// do nothing
					}
					else
					if (DataStorageExceptionHandlerUtility.HandleModelLockDBException(e))
					{
						// Customer error from service
					}
					else
					{
						// Others can only be from service inside, our bug
						handleException(e, sessionToken);
					}
				}
			}

			// Reached only after a failure, so any handled error reports "not locked".
			return false;
		}

        // Query if model is locked by admin
		public static bool IsModelLockedByAdmin(ServiceModelSessionToken sessionToken, out bool isLockedForReadOnly)
		{
			// Set before the try so it is false whenever the query fails.
			isLockedForReadOnly = false;
			try
			{
				IsModelLockedByAdminRequestMessage request = new IsModelLockedByAdminRequestMessage();
				request.SessionToken = sessionToken;
                IsModelLockedByAdminResponseMessage response = new IsModelLockedByAdminResponseMessage();
                response = Retry.FuncWith1Params(DataStorageDataClientImplementation.IsModelLockedByAdmin, request);
				// Read only when the call succeeds. On any failure both results are false.
				isLockedForReadOnly = response.bLockedForReadOnly;
                return response.bModelLockedByAdmin;
			}
			catch (Exception e)
			{
				if (DataStorageExceptionHandlerUtility.HandleAdminLockDBException(e))
				{
					// Customer error from service
				}
				else
				{
					// Others can only be from service inside, our bug
					handleException(e, sessionToken);
				}
			}
			
			return false;
		}

        // Query if revit server service is alive
        public static bool IsServiceAlive(ServiceSessionToken sessionToken, string targetNode)
        {
            bool bRet = false;

            try
            {
                bRet = Retry.FuncWith2Params(DataStorageDataClientImplementation.IsServiceAlive, sessionToken, targetNode);
            }
            catch (System.TimeoutException)
            {
                // Customer error from service, to aid finding out this error in logs, we don't call trace and log
            }
            catch (EndpointNotFoundException)
            {
                // Customer error from service, to aid finding out this error in logs, we don't call trace and log
            }
            catch (Exception e)
            {
                handleException(e, sessionToken);
            }

            return bRet;
        }

		// Create model

		public static ModelIdentity CreateModel(ServiceSessionToken sessionToken, string targetNode, string modelPath, ProductReleaseVersion productReleaseVersion, DataFormatVersion dataFormatVersion, PermissionsFormatVersion permissionsFormatVersion)
		{
			try
			{
                return Retry.FuncWith6Params(DataStorageDataClientImplementation.CreateModel, sessionToken, targetNode, modelPath, productReleaseVersion, dataFormatVersion, permissionsFormatVersion);
			}
			catch (Exception e)
			{
				// The admin lock DB and admin lock busy cases are handled without the general
				// handler. Every path through the catch returns InvalidModelIdentity, not null.
				if (DataStorageExceptionHandlerUtility.HandleAdminLockDBException(e))
				{
				}
				else
				if (DataStorageExceptionHandlerUtility.HandleAdminLockBusyException(e))
				{
				}
				else
				{
					// Customer error from service
					handleException(e, sessionToken);
				}

				return ModelIdentity.InvalidModelIdentity;
			}
		}

		// Upgrade model to compatible new version of RSN-Revit.
		public static bool UpgradeModel(ServiceModelSessionToken sessionToken, ProductReleaseVersion productReleaseVersion, DataFormatVersion dataFormatVersion, PermissionsFormatVersion permissionsFormatVersion)
		{
			// False is returned only when the call throws and the handler returns.
			bool retStatus = false;
			try
			{
                return Retry.FuncWith4Params(DataStorageDataClientImplementation.UpgradeModel, sessionToken, productReleaseVersion, dataFormatVersion, permissionsFormatVersion);
			}
			catch (Exception e)
			{
				// Customer error from service
				handleException(e, sessionToken);
			}
            return retStatus;
		}

		// Query the maximum model path length
		public static int GetMaxModelPathLength(ServiceSessionToken sessionToken, string targetNode)
		{
			// 0 is the result on failure, not a valid maximum length.
			int retLength = 0;
            try
            {
                retLength = Retry.FuncWith2Params(DataStorageDataClientImplementation.GetMaxModelPathLength, sessionToken, targetNode);
            }
            catch (Exception e)
            {
                handleException(e, sessionToken);
            }
            return retLength;
		}
		
		// Prepare for saving the data
        public static bool BeginSave(ServiceModelSessionToken sessionToken, VersionNumber version, bool bFirstPassForCreateNewCentral)
        {
            try
			{
				// Host-failover retry bound to the model identity, as in the file transfers.
				Retry retryObj = new Retry(new HostFailoverRetryAlgo(sessionToken.ModelIdentity), isForDataStorageModuleOnly: false);
				return retryObj.FuncWith3Params(DataStorageDataClientImplementation.BeginSave, sessionToken, version, bFirstPassForCreateNewCentral);
			}
			catch (Exception e)
			{
                handleException(e, sessionToken);
            }
            return false;
        }

        // Commit the data save and update version
		public static ModelIdentity CommitSave(ServiceModelSessionToken sessionToken, VersionNumber version, string comment, EpisodeGuid latestEpisodeGUID, EpisodeGuid creationDate)
		{
			// Null on any failure that the handlers absorb.
			ModelIdentity retModelId = null;

			// this is a self-patient operation
			// Before client-side patient operation CommitSave() already finishes, server-side might need to fix the transaction,
			// which may take several minutes. If by this time the client side already read all the deleted data, the fixed transaction
			// is probably corrupted.
			Retry retryObj = new Retry(new HostFailoverRetryAlgo(sessionToken.ModelIdentity), isForDataStorageModuleOnly: false);
			// Patient retry for both DB contention and a busy model lock. The comment above
			// explains why a commit must not give up early while the server may still be repairing
			// the transaction.
			using (new PatientOperationRetry(retryObj, new ModelLockDBContentionRetryAlgo(new ModelLockBusyRetryAlgo(sessionToken, "data"))))
			{
				try
				{
					retModelId = retryObj.FuncWith5Params(DataStorageDataClientImplementation.CommitSave, sessionToken, version, comment, latestEpisodeGUID, creationDate);
				}
				catch (Exception e)
				{
					if (DataStorageExceptionHandlerUtility.HandleAdminLockDBException(e))
					{
						// do nothing
					}
					else
					if (DataStorageExceptionHandlerUtility.HandleAdminLockBusyException(e))
					{
						// do nothing
					}
					else
					if (DataStorageExceptionHandlerUtility.IsModelLockDBContentionException(e))
					{
						// Contention that lasts past the patient retry is turned into a busy-lock
						// exception, which leaves this method instead of becoming a null return.
						throw new ServerModelLockBusyException("Converted from model lock db contention exception", e);
					}
					else
					if (DataStorageExceptionHandlerUtility.HandleModelLockDBException(e))
					{
						// do nothing
					}
					else
					if (DataStorageExceptionHandlerUtility.IsModelLockBusyException(e))
					{
						// A busy model lock is also rethrown to the caller in the same form.
						throw new ServerModelLockBusyException("Converted from model lock busy exception", e);
					}
					else
					{
						// Customer error from service
						handleException(e, sessionToken);
					}
				}
			}
			
			return retModelId;
		}
		
		// Retrieve model data file format version
		public static DataFormatVersion ModelDataFormatVersion(ServiceModelSessionToken sessionToken)
		{
			// UNINITIALIZED_DATA_FORMAT marks a failed query.
			DataFormatVersion version = DataFormatVersion.UNINITIALIZED_DATA_FORMAT;
			try
			{
                version = Retry.FuncWith1Params(DataStorageDataClientImplementation.ModelDataFormatVersion, sessionToken);
			}
			catch (Exception e)
			{
				handleException(e, sessionToken);
			}

			return version;
		}

		// Retrieve model data file format version
		public static DataFormatVersion ModelDataFormatVersion(ServiceModelSessionToken sessionToken, string localServer)
		{
			DataFormatVersion version = DataFormatVersion.UNINITIALIZED_DATA_FORMAT;
			// A null or empty localServer uses the overload without a server.
			if (string.IsNullOrEmpty(localServer))
			{
				version = ModelDataFormatVersion(sessionToken);
			}
			else
			{
				try
				{
                    version = Retry.FuncWith2Params(DataStorageDataClientImplementation.ModelDataFormatVersion, sessionToken, localServer);
				}
				catch (Exception e)
				{
					handleException(e, sessionToken);
				}
			}

			return version;
		}
        
        // Query whether it's currently pointing to a host node
		public static bool IsHostNode(string targetNode)
		{
            bool bRet = false;

            try
            {
                bRet = Retry.FuncWith1Params(DataStorageDataClientImplementation.IsHostNode, targetNode);
            }
            catch (Exception e)
            {
                // Communication failures go through the full classification with no token, because
                // there is no session here.
                if (DataStorageExceptionHandlerUtility.IsServiceCommunicationException(e))
                {
                    handleException(e, null);
                }
                else
                if (e is FaultException<ServiceFault> || DataStorageExceptionHandlerUtility.IsMissingRoleEnvironmentVariableException(e))
                {
                    // Customer error from service
                }
                else
                {
                    // Anything else goes straight to the service-inside handler, bypassing the
                    // other categories.
                    DataStorageExceptionHandlerUtility.HandleServiceInsideException(e);
                }
            }
            return bRet;
		}
    }
}
