using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Autodesk.Revit.CloudWorksharing.ModelData.PacCache;
using Autodesk.Revit.CloudWorksharing.ModelData.ModelService;
using Autodesk.Revit.RS;
using DataStorageClient.Exceptions;
using System.ServiceModel;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.Protocols;
using Autodesk.Revit.RS.Common.ClientServer.Helper.ModelStorage;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.CloudConfiguration;
using Autodesk.Revit.C4R;
using Microsoft.Extensions.Logging;
using Autodesk.C4R.Model.Client;
using ModelDataClient = Autodesk.Revit.CloudWorksharing.ModelData.ModelService.ModelDataClient;

namespace DataStorageClient
{
	/// <summary>
	/// Produces a desktop RVT file from a cloud central model by keeping a cached copy in a
	/// "CentralCache" folder beside the destination. The cache is refreshed incrementally when its
	/// recorded version is readable, and rebuilt from scratch otherwise.
	/// </summary>
	public class DataStorageToolClient
	{
		#region Fields
		private readonly IProductInfoProvider _productInfoProvider;
		private readonly ICloudConfigurationProvider _cloudConfigurationProvider;
		private readonly IPacCacheService _pacCacheService;
		private readonly ILogger _logger;
		private readonly ICloudWorksharingClientProvider<IModelDataClient> _modelDataClientProvider;
		private readonly DataStorageDataClient _dataStorageDataClient;

		static string backupFolderSuffix = "_backup";
		static string latestCentralCache = "CentralCache";

		/// <summary>
		/// To be able to support multiple concurrent model downloads, each operation will initiate a new download folder. If for any reason
		/// the cleanup is not executed we need to be able to detect stale folders and perform cleanup there.
		/// download folder schema: Revit_ModelDataFileDownload_{GUID}
		/// </summary>
		static readonly string downloadFolderNameBase = "Revit_ModelDataFileDownload_";
		/// <summary>
		/// This matches every per-download folder, such as Revit_ModelDataFileDownload_abc..., for
		/// stale-folder cleanup.
		/// </summary>
		static readonly string downloadFolderWildcard = string.Format("{0}*", downloadFolderNameBase );
		#endregion

		#region Construction

		public DataStorageToolClient(
			IProductInfoProvider productInfoProvider,
			ICloudConfigurationProvider cloudConfigurationProvider,
			IPacCacheService pacCacheService,
			ILogger logger,
			ICloudWorksharingClientProvider<IModelDataClient> modelDataClientProvider)
		{
			_productInfoProvider = productInfoProvider;
			_cloudConfigurationProvider = cloudConfigurationProvider;
			_pacCacheService = pacCacheService;
			_logger = logger;
			_modelDataClientProvider = modelDataClientProvider;

			_dataStorageDataClient = new DataStorageDataClient(cloudConfigurationProvider, pacCacheService);
		}

		#endregion

		#region Methods

		private string refreshCachedCentralFile( string projectGUIDAsString, string modelGUIDAsString, ModelLocation centralModelLoc,
			string strDestinationPath, string strUserName, string strSSO_UserName, string strSSO_AccessToken, string versionUrn, int requestedTimelineVersion)
		{
			var totalTimer = new Stopwatch(); totalTimer.Start();

			// Each refresh uses a fresh operation GUID, and the machine name identifies the
			// caller.
			ServiceSessionToken serviceSessionToken = new ServiceSessionToken( strUserName, strSSO_UserName, strSSO_AccessToken, System.Environment.MachineName, Guid.NewGuid().ToString(), "", "", projectGUIDAsString );

			// set the current user agent for the request
			serviceSessionToken.ProductInformation = _productInfoProvider.GetUserAgent();

			//  query model identity
			ModelIdentity modelIdentityForAccess;
			if ( string.IsNullOrEmpty( modelGUIDAsString ) )
			{
				modelIdentityForAccess = queryModelIdentity( serviceSessionToken, centralModelLoc );
			}
			else
			{
				// Guid.Parse throws FormatException on a malformed identifier. A null or empty
				// identifier is resolved through the cloud instead.
				Guid modelGUID = Guid.Parse( modelGUIDAsString );
				modelIdentityForAccess = new ModelIdentity( new GUIDValue( modelGUID ) );
			}

			DataFormatVersion dataFormatVersion = queryDataFormat( serviceSessionToken, modelIdentityForAccess, centralModelLoc, versionUrn );

			// write file to this folder.
			string cachedCentralFolderPath = Path.Combine( Path.GetDirectoryName( strDestinationPath ), latestCentralCache );
			string cachedCentralRvtPath = Path.Combine( cachedCentralFolderPath, Path.GetFileName( strDestinationPath ) );

			// The whole download and generate cycle repeats once when generation fails with anything
			// other than a COM error. The failed pass deletes the cache, so the next precheck
			// returns an invalid version and the retry becomes a full download and rebuild.
			bool doWhileLoop = false;  // we might need to do the while loop to retry
			bool bRetried = false;
			do
			{
				doWhileLoop = false;

				var precheckTimer = new Stopwatch();
				precheckTimer.Start();
				ModelVersion masterCacheVersion = precheckCache( cachedCentralRvtPath );
				precheckTimer.Stop();
				Skyscraper.AddAnalyticsData( SkyscraperFacetConstants.SkyscraperTimeKey, precheckTimer.ElapsedMilliseconds.ToString() );
				Skyscraper.AddAnalyticsData( SkyscraperFacetConstants.SkyscraperOperationKey, "Pre-check cache" );
				Skyscraper.AddAnalyticsData( SkyscraperFacetConstants.SkyscraperResultKey, "ok" );
				Skyscraper.AddAnalyticsData(SkyscraperFacetConstants.SkyscraperRegionKey, centralModelLoc.Region );
				Skyscraper.LogAnalyticsRequest();

				// Phase 1: download all resources
				precheckTimer.Restart();
				Tuple<Guid, string, ICollection<ModelDataResourceInfo>> downloadedResourcesInfo
					= downloadResourcesIntoTempFolder( serviceSessionToken, centralModelLoc, masterCacheVersion, modelIdentityForAccess, versionUrn, requestedTimelineVersion );
				precheckTimer.Stop();
				Skyscraper.AddAnalyticsData( SkyscraperFacetConstants.SkyscraperTimeKey, precheckTimer.ElapsedMilliseconds.ToString() );
				Skyscraper.AddAnalyticsData(SkyscraperFacetConstants.SkyscraperOperationKey, "Download Resources" );
				Skyscraper.AddAnalyticsData( SkyscraperFacetConstants.SkyscraperResultKey, "ok" );
				Skyscraper.LogAnalyticsRequest();

				// Phase 2: only when files are all downloaded, update cached central file. If we encounter situation
				// that earlier downloaded resources are no longer valid, we need to go back to phase 1
				precheckTimer.Restart();
				// A null result skips phase 2. The cached file is then returned as it already is.
				if ( downloadedResourcesInfo != null )
				{
					Guid newClientModelGUID = downloadedResourcesInfo.Item1;
					string downloadedResourcesPath = downloadedResourcesInfo.Item2;
					ICollection< ModelDataResourceInfo > deletedResources = downloadedResourcesInfo.Item3;

					try
					{
						// An empty GUID means the cached file had a valid version and the server
						// sent only the changes, so the existing file is patched. A non-empty GUID
						// means no usable cache existed, so a new file is built under a fresh
						// client identity.
						if ( newClientModelGUID == Guid.Empty )
						{
							// update existing rvt file
							IEnumerable< string > deletedResourcePaths = deletedResources.Select( 
								( ModelDataResourceInfo res ) => ( res.ResourceId.ResourceNumber.ToString( ) ) ); 
							// Deleted resources are passed by resource number so the update
							// removes them from the cached file.
							RvtFile.UpdateRvtFile( downloadedResourcesPath, dataFormatVersion, cachedCentralRvtPath, deletedResourcePaths );
						}
						else
						{
							// generate a brand new rvt file
							dumpCachedCentralRvtAndCachedPermissions( cachedCentralRvtPath );
							DataStorageClientUtils.LogMessage( "generate cached central file from scratch. " + cachedCentralRvtPath );
							RvtFile.GenerateRvtFile( downloadedResourcesPath, dataFormatVersion, cachedCentralRvtPath, new ModelIdentity( new GUIDValue( newClientModelGUID ) ), modelIdentityForAccess, false );
						}
					}
					catch ( System.Runtime.InteropServices.COMException ex )
					{
						// Only the low 16 bits of the HRESULT hold the Win32 error code. For
						// example, 0x80070070 & 0xFFFF gives 0x70, which is 112.
						int errorCode = ex.HResult & 0x0000FFFF;
						DataStorageClientUtils.LogMessage( ex );
						// dump the cached central model rvt file so second attempt can succeed
						dumpCachedCentralRvtAndCachedPermissions( cachedCentralRvtPath );

						// ERROR_DISK_FULL = 112
						if (errorCode == 112)
						    throw new InsufficientResourcesException("Low disk space exception", ex);
						// COM errors are not retried: disk full becomes
						// InsufficientResourcesException, and every other COM error is rethrown
						// after the cache is dumped.
						throw;
					}
					catch (Exception ex)
					{
						DataStorageClientUtils.LogMessage( ex );

						// dump the cached central model rvt file so second attempt can succeed
						dumpCachedCentralRvtAndCachedPermissions( cachedCentralRvtPath );
						// The first failure is not rethrown. The cache was just deleted, so the next
						// pass downloads everything again. A failure on the second attempt is rethrown.
						if ( bRetried )
							throw;
						bRetried = true;
						doWhileLoop = true;  // retry the phase 1 and 2.
					}
					finally
					{
						// The temp download folder is removed whether generation succeeded, failed
						// or will be retried.
						DataStorageClientUtils.DumpFolder( downloadedResourcesPath, false );
					}
				}

				// record the size of the cached central file
				try
				{
					long fileLength = new FileInfo( cachedCentralRvtPath ).Length;
					Skyscraper.AddAnalyticsData(SkyscraperFacetConstants.SkyscraperModelFileSize, fileLength.ToString() );
				}
				catch ( Exception ) {} // Not important to emit this exception.
				precheckTimer.Stop();
				Skyscraper.AddAnalyticsData( SkyscraperFacetConstants.SkyscraperTimeKey, precheckTimer.ElapsedMilliseconds.ToString() );
				Skyscraper.AddAnalyticsData( SkyscraperFacetConstants.SkyscraperOperationKey, "Generate RVT from downloaded resources" );
				Skyscraper.AddAnalyticsData( SkyscraperFacetConstants.SkyscraperResultKey, "ok" );
				Skyscraper.LogAnalyticsRequest();

			} while ( doWhileLoop );

			totalTimer.Stop();
			Skyscraper.AddAnalyticsData( SkyscraperFacetConstants.SkyscraperTimeKey, totalTimer.ElapsedMilliseconds.ToString() );
			Skyscraper.AddAnalyticsData(SkyscraperFacetConstants.SkyscraperOperationKey, "Refresh cached central file" );
			Skyscraper.AddAnalyticsData( SkyscraperFacetConstants.SkyscraperResultKey, "ok" );
			Skyscraper.LogAnalyticsRequest();
			return cachedCentralRvtPath;

		}

		/// <summary>
		/// Create a new RVT file from a central model
		/// </summary>
		/// <param name="projectGUIDAsString">Identifier of the containing project.</param>
		/// <param name="modelGUIDAsString">
		/// The central model identifier to use or null. If null, the identifier is obtained from the cloud.
		/// </param>
		/// <param name="centralModelLoc">Location of the central model in the cloud.</param>
		/// <param name="strDestinationPath">The target file path to create.</param>
		/// <param name="strUserName">Identifier of the user on the cloud.</param>
		/// <param name="strSSO_UserName">Identifier of the user for SSO.</param>
		/// <param name="strSSO_AccessToken">Cloud SSO access token.</param>
		/// <param name="bCreateLocal">Create a local file instead of a central file.</param>
		/// <param name="bOverwrite">If the file already exists, whether to overwrite it.</param>
		/// <exception cref="DestinationPathExistsException">
		/// Thrown if <paramref name="bOverwrite"/> is <b>false</b> and the <paramref name="strDestinationPath"/> already exists.
		/// </exception>
		public void CreateRvtFileFromCentralModel( string projectGUIDAsString, string modelGUIDAsString, ModelLocation centralModelLoc,
			string strDestinationPath, string strUserName, string strSSO_UserName, string strSSO_AccessToken,
			bool bCreateLocal, bool bOverwrite, string versionUrn, int requestedTimelineVersion = -1)
		{
			string backupFolderPath = string.Empty;
			if(!string.IsNullOrEmpty(strDestinationPath))
			{
				// The backup folder is "<name>_backup" next to the destination. For example,
				// C:\m\a.rvt gives C:\m\a_backup.
				string backupFolder = Path.GetFileNameWithoutExtension(strDestinationPath) + backupFolderSuffix;
				backupFolderPath = Path.Combine(Path.GetDirectoryName(strDestinationPath),backupFolder);
			}
			else
				throw (new ArgumentException("strDestinationPath"));
			//
			// Unless overwriting is allowed, refuse to replace an existing destination file
			//
			if(!bOverwrite)
			{
				// The existence check runs before any download, so a refused overwrite costs no
				// network work.
				if(File.Exists(strDestinationPath))
				{
					string strMsg = "Destination path: " + strDestinationPath + " already exists." +
						" Will not attempt to create the bundled file";
					DataStorageClientUtils.LogMessage(strMsg);
					throw new Exceptions.DestinationPathExistsException(strMsg);
				}
			}

			string cachedCentralModelFilePath = refreshCachedCentralFile( projectGUIDAsString, modelGUIDAsString,
				centralModelLoc, strDestinationPath,
				strUserName, strSSO_UserName, strSSO_AccessToken, versionUrn, requestedTimelineVersion );

			//
			// copy the cached central file to the destination
			//
			// remove the backupFolder, if exists
			if(Directory.Exists(backupFolderPath))
				DataStorageClientUtils.DumpFolder(backupFolderPath, false);
			// Overwriting is allowed here because a refused overwrite was already rejected above.
			File.Copy(cachedCentralModelFilePath, strDestinationPath, true);
		}

		/// <summary>
		/// Download all resources referenced by a model.
		/// </summary>
		/// <param name="localModelVersion">Identifier of the current cache data or no-content.</param>
		/// <returns>A tuple containing a clientModelGUID Guid, string downloadPath to the path, and a collection of deleted resources.</returns>
		private Tuple<Guid, string, ICollection<ModelDataResourceInfo>> downloadResourcesIntoTempFolder( ServiceSessionToken sessionToken, ModelLocation centralModelLoc,
			ModelVersion localModelVersion, ModelIdentity modelIdentityForAccess, string versionUrn, int requestedTimelineVersion = -1)
		{
			Tuple<Guid, string, ICollection<ModelDataResourceInfo>> downloadResourcesInfo = null;
			ModelDataClient modelDataClient = new ModelDataClient( _logger, _modelDataClientProvider);
			ModelServiceClient modelServiceClient = new ModelServiceClient( _pacCacheService, _cloudConfigurationProvider );
			bool validateHistory = false;
			List< Tuple<ModelDataResourceInfo, ModelDataResourceMetadata, Guid> > pairList = new List<Tuple<ModelDataResourceInfo,ModelDataResourceMetadata, Guid>>();
			ModelDataAccessToken updateToken = new ModelDataAccessToken( GUIDValue.Invalid, EpisodeGuid.Invalid );

			// client-side only, we will strip out all resources that need to be removed from the final rvt file
			List<Tuple<ModelDataResourceInfo, ModelDataResourceMetadata, Guid>> resourcePairListToDownload
				= new List<Tuple<ModelDataResourceInfo, ModelDataResourceMetadata, Guid>>();
			List< ModelDataResourceInfo > deletedResources = new List< ModelDataResourceInfo >();

			Guid newClientModelGUID;

			// localModelVersion yields last known version of last known model version. A BeginReadData call will return us the updated data and a potentially new client model GUID
			// validateHistory is set to retry with an invalid model version when the cached history is incompatible
			do
			{
				try
				{
					// A positive timeline version reads that exact version through the model data
					// client. Zero or below, including the default -1, takes the session based
					// BeginReadData path.
					if (requestedTimelineVersion > 0)
					{
						(pairList, updateToken) = modelDataClient.BeginReadDataAtTimelineVersion(centralModelLoc.Region, new Guid(sessionToken.ProjectGUID), modelIdentityForAccess.IdentityGUID.GUID, requestedTimelineVersion).ConfigureAwait(false).GetAwaiter().GetResult();
					}
					else
					{
						validateHistory = false;
						var modelSessionToken
								= CreateServiceModelSessionToken(nameof(IDataStorageToolService.BeginReadData), sessionToken.ProjectGUID, modelIdentityForAccess, centralModelLoc, sessionToken.UserName, sessionToken.SSO_UserName, string.Empty, Environment.MachineName, versionUrn);
						bool bRoolback;
						// With a valid cached version the server is asked not to apply updates,
						// which keeps the read consistent with the cache it is compared against.
						pairList = modelServiceClient.BeginReadData(modelSessionToken, localModelVersion, out updateToken, out bRoolback, localModelVersion.Version.isValid() ? ReadDataOption.ForceReadWithoutUpdates : ReadDataOption.Default);
					}
				}
				catch ( CentralModelIncompatibleRollbackException )
				{
					// An incompatible history is retried once with an invalid version, which
					// requests a full download. If the version was already invalid, there is
					// nothing left to fall back to, so the exception propagates.
					if ( localModelVersion.Version.isValid() )
					{
						// try again with invalid model version
						localModelVersion = new ModelVersion( new VersionNumber(), new ModelHistoryCheckInfo( EpisodeGuid.Invalid, GUIDValue.Invalid ) );
						validateHistory = true;
					}
					else
					{
						throw;
					}
				}
				catch ( CentralModelIncompatibleRelinquishException )
				{
					if ( localModelVersion.Version.isValid() )
					{
						// try again with invalid model version
						localModelVersion = new ModelVersion( new VersionNumber(), new ModelHistoryCheckInfo( EpisodeGuid.Invalid, GUIDValue.Invalid ) );
						validateHistory = true;
					}
					else
					{
						throw;
					}
				}
			} while ( validateHistory );

			//  Generate a new modelIdentity. This identity is used when refreshing this model again, and it tells the server if we are up to date or not
			newClientModelGUID = (localModelVersion.Version.isValid()) ? Guid.Empty : Guid.NewGuid();

			if ( updateToken.AccessGuid != ModelDataAccessToken.ModelDataAccessNoUpdateToken.AccessGuid && newClientModelGUID != Guid.Empty )
			{
				DataStorageClientUtils.LogMessage( "downloadResourcesIntoTempFolder : Create a new client model identity, ClientModelGuid " + newClientModelGUID.ToString() );
			}

			// Filter out pairs of deleted resources
			pairList?.ForEach( 
				( Tuple<ModelDataResourceInfo, ModelDataResourceMetadata, Guid> pair ) =>
				{
					// A zero resource size marks a resource deleted on the server. It is recorded
					// for removal rather than downloaded.
					if ( pair.Item2.ResourceSize == 0 )
					{
						deletedResources.Add( pair.Item1 );
					}
					else
					{
						resourcePairListToDownload.Add( pair );
					}
				} );
				

			// The returned path is not created here. The folder is returned even when the list to
			// download is empty.
			string downloadPath = generateDownloadFolder();
			downloadResourcesInfo = new Tuple<Guid, string, ICollection<ModelDataResourceInfo>>( newClientModelGUID, downloadPath, deletedResources );

			try
			{
				Func<string, ServiceModelSessionToken> sessionTokenFactory = operation =>
					CreateServiceModelSessionToken(operation, sessionToken.ProjectGUID, modelIdentityForAccess, centralModelLoc, sessionToken.UserName, sessionToken.SSO_UserName, string.Empty, Environment.MachineName, versionUrn);
								
				if ( !new ModelDataResourceDownloader(_cloudConfigurationProvider).downloadModelDataResources( modelServiceClient,
					sessionTokenFactory,
					centralModelLoc,
					updateToken,
					resourcePairListToDownload,
					downloadPath,
					!localModelVersion.Version.isValid() ) )
				{
					throw (new ServiceException( "Unable to download all resources" ));
				}
			}
			catch ( Exception ex )
			{
				DataStorageClientUtils.LogMessage( ex.Message );

				if ( downloadResourcesInfo != null && downloadResourcesInfo.Item2 != string.Empty )
					DataStorageClientUtils.DumpFolder( downloadResourcesInfo.Item2, false );
				// Each failed download also sweeps leftover download folders from earlier runs.
				cleanupStaleDownloadFolders();
				// Clearing the GUID makes a later EndReadData failure non-fatal, so the original
				// exception is the one the caller sees.
				newClientModelGUID = Guid.Empty;  // signal to the caller that we need to dump the current cache

				throw;
			}
			finally
			{
				try
				{
					var modelSessionToken
							= CreateServiceModelSessionToken(nameof(IDataStorageToolService.EndReadData), sessionToken.ProjectGUID, modelIdentityForAccess, centralModelLoc, sessionToken.UserName, sessionToken.SSO_UserName, string.Empty, Environment.MachineName, versionUrn);
					// EndReadData is always sent to close the read, even after a failed download,
					// and it reports the client identity the server should record.
					modelServiceClient.EndReadData( modelSessionToken, updateToken, newClientModelGUID );
				}
				catch ( System.Exception ex )
				{
					DataStorageClientUtils.LogMessage( ex.Message );
					// if we are already down the path of initializing the newClientModelGUID (ala genuine newClientModelGUID),
					// it's OK to ignore failures from RPC to server.
					if ( newClientModelGUID != Guid.Empty )
						throw;
				}
			}
			return downloadResourcesInfo;
		}

		private ModelVersion precheckCache( string cachedRvtFilePath )
		{
			// try to open cachedCentralRvtPath. This file might be locked by some other external process. So we skip the precheck when we
			// encounter such case
			if ( File.Exists( cachedRvtFilePath ) )
			{
				// The cached file is read as a bundle. Its version and episode let the server send
				// only the changes since then.
				BasicFileInfo basicFileInfo = BasicFileInfo.ReadFromRVTFile( DataFormatVersion.DFVBundle, cachedRvtFilePath );

				BasicFileInfoAtModelIdentity basicFileInfoForIdentity = basicFileInfo as BasicFileInfoAtModelIdentity;
				if ( basicFileInfoForIdentity != null )
				{
					// Only the central version part is taken from the file; the other part is
					// fixed at -1.
					return new ModelVersion( new VersionNumber( -1, basicFileInfoForIdentity.LatestCentralVersion ),
												new ModelHistoryCheckInfo( new EpisodeGuid( basicFileInfoForIdentity.LatestCentralEpisodeGUID ), basicFileInfoForIdentity.Identity.IdentityGUID ) );
				}

				// signal error
				string logMsg = (basicFileInfo == null) ?
					"Cannot read BasicFile info."
					: String.Format( "Cannot convert basicFileInfo from {0} correctly to BasicFileInfoAtModelIdentity.", basicFileInfo == null ? null : basicFileInfo.Version.ToString() );
				DataStorageClientUtils.LogMessage( logMsg );
			}

			// An invalid version means no usable cache, which forces the server to send every
			// resource.
			return new ModelVersion( new VersionNumber(), new ModelHistoryCheckInfo( EpisodeGuid.Invalid, GUIDValue.Invalid ) );
		}

		private void dumpCachedCentralRvtAndCachedPermissions( string cachedCentralRvtPath )
		{
			try
			{
				if ( File.Exists( cachedCentralRvtPath ) )
				{
					File.Delete( cachedCentralRvtPath );
				}
			}
			catch ( Exception ex )
			{
				// Deletion failures are only logged, because callers dump the cache on a
				// best-effort basis before a retry or rethrow.
				DataStorageClientUtils.LogMessage( ex );
			}

			// remove the backup folder too
			try
			{
				// Generating the RVT also leaves a folder named after the file without its
				// extension, so a.rvt has a folder "a" beside it. It is removed with the file so
				// the cached state stays consistent.
				string backupFolder = Path.Combine( Path.GetDirectoryName( cachedCentralRvtPath ), Path.GetFileNameWithoutExtension( cachedCentralRvtPath ) );
				if ( Directory.Exists( backupFolder ) )
					Directory.Delete( backupFolder, true );
			}
			catch ( Exception ex )
			{
				DataStorageClientUtils.LogMessage( ex );
			}
		}

        private string generateDownloadFolder()
        {
            // generate temporary folder path for download but do not create it - to be created on success.
            string uniquePathSuffix = string.Format( "{0}{1}", downloadFolderNameBase, Guid.NewGuid().ToString( "N" ) );
            // The result looks like %TEMP%\Revit_ModelDataFileDownload_ followed by 32 hex digits.
            // The "N" format has no dashes, which keeps the name matching the cleanup wildcard.
            return Path.Combine( Path.GetTempPath(), uniquePathSuffix );
        }

        private void cleanupStaleDownloadFolders()
        {
            // let's iterate through the temp folder and find all directories greater than 7 DAYS old and remove
            // if for any reason this is not succeeded, the operation will be still performed next download

            string[] tempFolders = Directory.GetDirectories( Path.GetTempPath(), downloadFolderWildcard, SearchOption.TopDirectoryOnly );
            foreach ( var tFolder in tempFolders )
            {
                // The casted day count truncates, so a folder is removed only once it is at least
                // 8 whole days old. For example, 7.9 days becomes 7 and is kept.
                if ( (int)( DateTime.Now - Directory.GetLastWriteTime( tFolder ) ).TotalDays > 7 )
                    DataStorageClientUtils.DumpFolder( tFolder, false );
            }
        }

        private ModelIdentity queryModelIdentity( ServiceSessionToken sessionToken, ModelLocation centralModelLoc )
        {
            ModelIdentity modelIdentityForAccess;

            modelIdentityForAccess = _dataStorageDataClient.IdentifyModel(centralModelLoc.Region, sessionToken, centralModelLoc.RelativePath, false );

            // Models from before 2013 report a placeholder identity. Asking again with the flag
            // set returns their real identity.
            if ( modelIdentityForAccess == ModelIdentity.IdentityForModelsPre2013 )
            {
                modelIdentityForAccess = _dataStorageDataClient.IdentifyModel(centralModelLoc.Region, sessionToken, centralModelLoc.RelativePath, true );
            }

            return modelIdentityForAccess;
        }

        private DataFormatVersion queryDataFormat( ServiceSessionToken sessionToken, ModelIdentity modelIdentityForAccess, ModelLocation centralModelLoc, string versionUrn )
        {
            var modelSessionToken
                = CreateServiceModelSessionToken(nameof(IDataStorageToolService.ModelDataFormatVersion), sessionToken.ProjectGUID, modelIdentityForAccess, centralModelLoc, sessionToken.UserName, sessionToken.SSO_UserName, string.Empty, Environment.MachineName, versionUrn);
            return _dataStorageDataClient.ModelDataFormatVersion(modelSessionToken);
        }

        /// <summary>
        /// Create a new ModelServiceSessionToken.
        /// </summary>
        public ServiceModelSessionToken CreateServiceModelSessionToken(string operation, string projectGuid, ModelIdentity modelIdentity, ModelLocation modelLoc, string userId, string ssoUserName, string ssoAccessToken, string machineName, string versionUrn = "")
        {
            ServiceModelSessionToken modelToken
                = new ServiceModelSessionToken(modelIdentity, userId, ssoUserName, ssoAccessToken, machineName, Guid.NewGuid().ToString(),
                    string.Empty, string.Empty, projectGuid);
            modelToken.ModelLocation = modelLoc;
            modelToken.ModelVersionUrn = versionUrn;

            // set current user agent
            modelToken.ProductInformation = _productInfoProvider.GetUserAgent();

            // Every token creation is logged with its operation name, which ties each server call
            // to its operation GUID.
            LogServiceModelSessionToken( operation, modelToken );

            return modelToken;
        }

        private void LogServiceModelSessionToken( string operation, ServiceModelSessionToken token )
        {
            string strLogMessage = string.Format("Operation - {0}: ModelSessionToken: User's Name {1}, User's Machine Name {2}, Operation GUID {3}, Central server = \"{4}\", Region = \"{5}\", Path = \"{6}\", " ,
                                    operation,
                                    token.UserName,
                                    token.ClientMachineName,
                                    token.OperationGUID,
                                    token.ModelLocation == null ? "" : token.ModelLocation.CentralServer,
                                    token.ModelLocation == null ? _cloudConfigurationProvider.DefaultRegion : token.ModelLocation.Region,
                                    token.ModelLocation == null ? "" : token.ModelLocation.RelativePath);
            DataStorageClientUtils.LogMessage(strLogMessage);
        }
        #endregion
    }
}
