using System;
using System.IO;
using System.Reflection;

namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper
{
    /// <summary>
    /// Class for enabling Server Debug Mode.
    /// </summary>
    public static class ServerDebugMode
    {
        #region constants

        /// <summary>
        /// Server debug mode file name.
        /// </summary>
        private const string gStrServerDebugModeFileName = "ServerDebug.ini";

        /// <summary>
        /// RSE options.
        /// </summary>
        public const string AllowReadWhileWrite = "AllowReadWhileWrite";
        /// <summary>
        /// These strings are matched against the left side of "name=value" lines in
        /// ServerDebug.ini, ignoring case. Renaming one silently falls back to its default.
        /// </summary>
        public const string HighCompatibilityModelLock = "HighCompatibilityModelLock";
        public const string UploadAsyncToCentral = "UploadAsyncToCentral";
        public const string UploadAsyncToCentralEnabledOnClient = "UploadAsyncToCentralEnabledOnClient";
        public const string PurgeOldDataVersions = "PurgeOldDataVersions";
        public const string KeepLocalServerCacheOnCoHostedServers = "KeepLocalServerCacheOnCoHostedServers";
        public const string UploadDataInChunks = "UploadDataInChunks";
        public const string EnablePermissionsData = "EnablePermissionsData";
        public const string UseRevitUsernameForAuthentication = "UseRevitUsernameForAuthentication";
        /// <summary>
        /// The misspelled "Reade" is the key that deployed ini files must contain. Correcting it
        /// here would stop existing files from matching.
        /// </summary>
        public const string ReadeWritePermissionsOnCentral = "ReadeWritePermissionsOnCentral";
        public const string AcceleratorSecureCommunication = "AcceleratorSecureCommunication";
        #endregion

        #region static fields

        /// <summary>
        /// Use transactional safety?
        ///
        /// Transactional safety ensures that incoming requests (datafile upload + modeljournal commit + modelportal publish, which all
        /// must be in a single transaction) either all succeed or none succeed. It is always enabled by the static constructor.
        ///
        /// Transactional safety is needed for allowing ReadWhileWrite/LowCompatibilityModelLock.
        /// </summary>
        private static bool sIsTransactionalSafetyEnabled = false;

        /// <summary>
        /// Read while write/high compatibility model lock?
        /// Enabled unless switched off in the debug file.
        /// </summary>
        private static bool sIsAllowReadWhileWrite = false;

        /// <summary>
        /// High compatibility model lock?
        /// Enabled by default when read while write is allowed, unless switched off in the debug file.
        /// </summary>
        private static bool sIsHighCompatibilityModelLockEnabled = false;

        /// <summary>
        /// Upload Async to central?
        /// </summary>
        private static bool sIsUploadAsyncToCentralEnabled = false;

        /// <summary>
        /// Is uploading async enabled on client
        /// </summary>
        private static bool sIsUploadAsyncToCentralEnabledOnClient = false;

        /// <summary>
        /// Is Old Data Version Purge enabled?
        /// </summary>
        private static bool sIsPurgeOldDataVersionsEnabled = false;

        /// <summary>
        /// keep local server cache on CoHosted Servers
        /// </summary>
        private static bool sIsKeepLocalServerCacheOnCoHostedServersEnabled = false;

        /// <summary>
        /// Is Upload Data In Chunks enabled?
        /// </summary>
        private static bool sIsUploadDataInChunksEnabled = false;

        /// <summary>
        /// Is Permissions Data enabled?
        /// </summary>
        private static bool sIsPermissionsDataEnabled = false;

        /// <summary>
        /// if true, use the username in the Revit token for client authentication for file operations
        /// if false, continue to use the Guid password as before
        /// </summary>
        private static bool sUseRevitUsernameForAuthentication = false;

        /// <summary>
        /// Is read-write permissions files going to be in sync between dockercentral and accelerator?
        /// </summary>
        private static bool sReadWritePermissionsOnCentral = false;

        /// <summary>
        /// Is Accelerator communication to central(RSE) is https
        /// </summary>
        private static bool sAcceleratorSecureCommunication = false;

        #endregion

        #region constructor

        /// <summary>
        /// The ServerDebugMode static constructor. Reads from ServerDebug.ini if debug mode options are present.
        /// </summary>
        static ServerDebugMode()
        {
            // Always true, so every switch below that is gated on it depends only on the debug
            // file and the default passed to IsEnabled.
            sIsTransactionalSafetyEnabled = true;
            // The chain means HighCompatibilityModelLock can only be on when AllowReadWhileWrite
            // is on. Setting AllowReadWhileWrite=0 in the file also turns the high compatibility
            // lock off, even if that line says 1.
            sIsAllowReadWhileWrite = sIsTransactionalSafetyEnabled && IsEnabled(AllowReadWhileWrite, true);
            sIsHighCompatibilityModelLockEnabled = sIsAllowReadWhileWrite && IsEnabled(HighCompatibilityModelLock, true);
            // The second argument is the value used when the file or the option line is absent.
            // Options from here on default to on with true and to off with false.
            sIsUploadAsyncToCentralEnabled = IsEnabled(UploadAsyncToCentral, true);
            sIsUploadAsyncToCentralEnabledOnClient = IsEnabled(UploadAsyncToCentralEnabledOnClient, false);
            sIsPurgeOldDataVersionsEnabled = IsEnabled(PurgeOldDataVersions, true);
            sIsKeepLocalServerCacheOnCoHostedServersEnabled = IsEnabled(KeepLocalServerCacheOnCoHostedServers, false);
            sIsUploadDataInChunksEnabled = IsEnabled(UploadDataInChunks, true);
            sIsPermissionsDataEnabled = IsEnabled(EnablePermissionsData, true);
            sUseRevitUsernameForAuthentication = IsEnabled(UseRevitUsernameForAuthentication, false);
            sReadWritePermissionsOnCentral = IsEnabled(ReadeWritePermissionsOnCentral, false);
            sAcceleratorSecureCommunication = IsEnabled(AcceleratorSecureCommunication, false);
        }

        #endregion

        #region static properties

        /// <summary>
        /// Gets a value indicating whether TransactionalSafeDataSave is enabled.
        /// </summary>
        /// <returns>TransactionSafety is enabled</returns>
        public static bool IsTransactionalSafetyEnabled()
        {
            return sIsTransactionalSafetyEnabled;
        }

        /// <summary>
        /// Gets a value indicating whether allow read while write enabled.
        /// </summary>
        /// <returns>AllowReadWhileWrite is enabled</returns>
        public static bool IsAllowReadWhileWrite()
        {
            // The test override can only turn a switch on, never off. A false or missing entry
            // there leaves the ini-derived value in charge.
            return ServerTestDebugMode.Instance[AllowReadWhileWrite] || sIsAllowReadWhileWrite;
        }

        /// <summary>
        /// Gets a value indicating whether high compatibility model lock is enabled.
        /// </summary>
        /// <returns>HighCompatibilityModelLock is enabled</returns>
        public static bool IsHighCompatibilityModelLockEnabled()
        {
            return ServerTestDebugMode.Instance[HighCompatibilityModelLock] || sIsHighCompatibilityModelLockEnabled;
        }

        /// <summary>
        /// Gets a value indicating whether Upload Async To Central is enabled.
        /// </summary>
        /// <returns>Upload Async To Central is enabled</returns>
        public static bool IsUploadAsyncToCentralEnabled()
        {
            return ServerTestDebugMode.Instance[UploadAsyncToCentral] || sIsUploadAsyncToCentralEnabled;
        }

        /// <summary>
        /// Gets a value indicating whether Upload Async enabled on client.
        /// </summary>
        /// <returns>Upload Async on client is enabled</returns>
        public static bool IsUploadAsyncToCentralEnabledOnClient()
        {
            return ServerTestDebugMode.Instance[UploadAsyncToCentralEnabledOnClient] || sIsUploadAsyncToCentralEnabledOnClient;
        }

        /// <summary>
        /// Gets a value indicating whether Old Data Version Purge is enabled.
        /// </summary>
        /// <returns>Old Data Version Purge is enabled</returns>
        public static bool IsPurgeOldDataVersionsEnabled()
        {
            return ServerTestDebugMode.Instance[PurgeOldDataVersions] || sIsPurgeOldDataVersionsEnabled;
        }

        /// <summary>
        /// Gets a value indicating whether to cache data on one accelerator instance or a specific cachepath for all accelerators
        /// </summary>
        /// <returns>is keepLocalServerCacheOnCoHostedServers enabled</returns>
        public static bool IsKeepLocalServerCacheOnCoHostedServersEnabled()
        {
            return ServerTestDebugMode.Instance[KeepLocalServerCacheOnCoHostedServers] || sIsKeepLocalServerCacheOnCoHostedServersEnabled;
        }

        /// <summary>
        /// Gets a value indicating whether Upload Data In Chunks is enabled.
        /// </summary>
        /// <returns>Upload Data In Chunks is enabled</returns>
        public static bool IsUploadDataInChunksEnabled()
        {
            return ServerTestDebugMode.Instance[UploadDataInChunks] || sIsUploadDataInChunksEnabled;
        }

        /// <summary>
        /// Gets a value indicating whether Permissions Data is enabled.
        /// </summary>
        /// <returns>Permissions Data is enabled</returns>
        public static bool IsPermissionsDataEnabled()
        {
            return ServerTestDebugMode.Instance[EnablePermissionsData] || sIsPermissionsDataEnabled;
        }

        /// <summary>
        /// returns true if the server token username is required to be the same as the authenticated username
        /// otherwise authentication will fail.
        /// </summary>
        /// <returns>authentication is checked using the Revit Username</returns>
        public static bool IsUseRevitUsernameForAuthenticationEnabled()
        {
            return ServerTestDebugMode.Instance[UseRevitUsernameForAuthentication] || sUseRevitUsernameForAuthentication;
        }

        /// <summary>
        ///  returns true if read-write permissions need to be in sync with central.
        /// </summary>
        /// <returns>read-write permissions are enabled on central</returns>
        public static bool IsReadWritePermissionsOnCentral()
        {
            return ServerTestDebugMode.Instance[ReadeWritePermissionsOnCentral] || sReadWritePermissionsOnCentral;
        }

        /// <summary>
        ///  returns true if accelerator is communicating with central using https
        /// </summary>
        /// <returns>is https protocol configured on accelerator</returns>
        public static bool IsAcceleratorCommunicationSecure()
        {
            return ServerTestDebugMode.Instance[AcceleratorSecureCommunication] || sAcceleratorSecureCommunication;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Determine if ServerDebugMode option is enabled using the debug option name.
        /// </summary>
        /// <param name="strServerOption">Server option name.</param>
        /// <param name="bReturnEnabledIfServerOptionNotPresent">If option * not present in ".ini file", return enabled?</param>
        /// <returns>true if the ServerDebugMode option is enabled</returns>
        public static bool IsEnabled(string strServerOption, bool bReturnEnabledIfServerOptionNotPresent)
        {
            // Every call reopens and rescans the file. The static constructor therefore reads it
            // once per option, and later callers see current file contents, not the cached fields.
            StreamReader serverDebugFile = null;
            bool bIsEnabled = bReturnEnabledIfServerOptionNotPresent;

            try
            {
                //Read the server debug file (.ini)
                string strServerDebugFilePath = Path.Combine(ServerDebugFileLocation, gStrServerDebugModeFileName);
                if (File.Exists(strServerDebugFilePath) == false)
                {
                    return bIsEnabled;
                }

                serverDebugFile = new StreamReader(strServerDebugFilePath);
                string strInputLineFromFile = null;
                // If the option appears more than once, the last parseable line wins, because the
                // loop never stops on a match.
                while ((strInputLineFromFile = serverDebugFile.ReadLine()) != null)
                {
                    //If the line isn't empty...
                    if (!string.IsNullOrEmpty(strInputLineFromFile))
                    {
                        // A line with no '=' gives a one-element array. If its name matches,
                        // option[1] throws, and the catch below keeps the value already reached.
                        string[] option = strInputLineFromFile.Split('=');

                        // A line starting with '=' ends the scan early. Options on later lines are
                        // ignored and the value found so far is returned.
                        if (string.IsNullOrEmpty(option[0]))
                        {
                            return bIsEnabled;
                        }

                        //Do we have the requested option in the file?
                        if (option[0].Equals(strServerOption, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Only integers are accepted, and any nonzero value means enabled. For
                            // example "2" gives true, "0" gives false, and "yes" throws and leaves
                            // the previous value.
                            int iTransactionalSafeDataSave = Convert.ToInt32(option[1]);
                            bIsEnabled = Convert.ToBoolean(iTransactionalSafeDataSave);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (serverDebugFile != null)
                {
                    serverDebugFile.Close();
                }
            }

            return bIsEnabled;
        }

        /// <summary>
        /// Gets the location of the ServerDebug.ini file in case we need to update it (or delete it!)
        /// </summary>
        private static string ServerDebugFileLocation
        {
            get
            {
                // The .ini file is read from the directory of this assembly's code base rather than the current directory
                string codeBase = Assembly.GetExecutingAssembly().CodeBase;
                // CodeBase is a file URI. Unescaping the path turns sequences such as "%20" back
                // into spaces before taking the directory.
                UriBuilder uri = new UriBuilder(codeBase);
                string path = Uri.UnescapeDataString(uri.Path);

                return Path.GetDirectoryName(path);
            }
        }

        #endregion
    }
}
