using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Model;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.TransactionalSafety;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Logging;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Utils;

namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper.TransactionalSafety
{
    /// <summary>
    /// This class provides the functionality for transactional safety data saving
    /// </summary>
    public class TransactionalSafety : ITransactionalSafety
    {
        #region Virtual Properties

        /// <summary>
        /// Virtual properties for using the SharedUtils interface.
        /// </summary>
        public virtual ISharedUtils SharedUtils { get; set; }

        #endregion

        /// <summary>
        /// Get the user's folder under Users_Temp in .files directory.
        /// </summary>
        /// <param name="strModelPath">model path</param>
        /// <param name="strUserName">user name</param>
        /// <returns>the root path of user's data cache folder</returns>
        public string UserFolderStoragePath(string strModelPath, string strUserName)
        {
            // add the Users_Temp subfolder
            string strTemporaryDataFolderName = Path.Combine(SharedUtils.ModelPathUtils.GetModelStoragePathUsingModelPath(strModelPath), "Users_Temp");
            // Return the user's folder under the temporary folder
            string strUserFolder = Path.Combine(strTemporaryDataFolderName, strUserName);
            // Guards against user names containing "..", rooted paths or separators that would
            // escape Users_Temp. Such names throw instead of resolving elsewhere.
            if (!IsPathInsideFolder(strTemporaryDataFolderName, strUserFolder))
            {
                throw new ArgumentException("The user name does not map to a folder under the temporary folder.", "strUserName");
            }
            return strUserFolder;
        }

        /// <summary>
        /// Return true if the given path lies below the given folder.
        /// </summary>
        /// <param name="strBaseFolder">folder that must contain the path</param>
        /// <param name="strPath">path to check</param>
        /// <returns>true if strPath is located below strBaseFolder</returns>
        private static bool IsPathInsideFolder(string strBaseFolder, string strPath)
        {
            try
            {
                // The trailing separator stops a sibling folder from matching by prefix.
                // "Users_Temp2" does not pass for base "Users_Temp". An empty base is treated as
                // the current directory.
                string strFullBase = Path.GetFullPath(string.IsNullOrEmpty(strBaseFolder) ? "." : strBaseFolder)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string strFullPath = Path.GetFullPath(strPath);
                // The comparison ignores case to match Windows path semantics. A path equal to the
                // base itself fails, because only entries below it pass.
                return strFullPath.StartsWith(strFullBase, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Any path that GetFullPath rejects, for example one with invalid characters,
                // counts as outside.
                return false;
            }
        }

        /// <summary>
        /// Get the user's model data folder in .files directory.
        /// </summary>
        /// <param name="strModelPath">model path</param>
        /// <param name="strUserName">user name</param>
        /// <returns>the root path of user's data cache folder</returns>
        public string UserDataFolderStoragePath(string strModelPath, string strUserName)
        {
            return Path.Combine(this.UserFolderStoragePath(strModelPath, strUserName), "Data");
        }

        /// <summary>
        /// Get the user's permissions folder in .files directory.
        /// </summary>
        /// <param name="strModelPath">model path</param>
        /// <param name="strUserName">user name</param>
        /// <returns>the root path of user's data cache folder</returns>
        public string UserPermissionsFolderStoragePath(string strModelPath, UserName strUserName)
        {
            return Path.Combine(this.UserFolderStoragePath(strModelPath, (string)strUserName), SharedUtils.GetModelPermissionsFolderName());
        }

        /// <summary>
        /// Get the file download/upload path for a user
        /// </summary>
        /// <param name="strModelPath">model path</param>
        /// <param name="strFileName">file name</param>
        /// <param name="sessionToken">user's session token</param>
        /// <returns>the file path that the user use for downloading or uploading</returns>
        public string GetPathForFileUploadOrDownload(string strModelPath, string strFileName, ClientServer.DataContract.SessionToken.ServiceSessionToken sessionToken)
        {
            // Null means no usable path. It is also returned when the file name would escape the
            // data folder.
            if (string.IsNullOrEmpty(strModelPath) || string.IsNullOrEmpty(strFileName))
            {
                return null;
            }

            if (ServerDebugMode.IsTransactionalSafetyEnabled())
            {
                string userName = sessionToken.UserName;

                if (!string.IsNullOrEmpty(userName))
                {
                    try
                    {
                        string strUserModelDataPath = this.UserDataFolderStoragePath(strModelPath, userName);
                        string strUserFilePath = Path.Combine(strUserModelDataPath, strFileName);
                        // An escaping file name returns null here without falling back to the
                        // central path. Only exceptions, such as an invalid user name, reach the
                        // fallback below.
                        return IsPathInsideFolder(strUserModelDataPath, strUserFilePath) ? strUserFilePath : null;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            string strModelDataPath = SharedUtils.ModelPathUtils.GetModelDataPathUsingModelPath(strModelPath);
            // The hard-coded backslash works on Windows. The containment check still blocks names
            // such as "..\x".
            string strDataFilePath = strModelDataPath + "\\" + strFileName;
            return IsPathInsideFolder(strModelDataPath, strDataFilePath) ? strDataFilePath : null;
        }

        /// <summary>
        /// Create the data folder under .files directory.
        /// </summary>
        /// <param name="message">save request message</param>
        /// <param name="strModelPath">model path</param>
        public void CreateDataFolder(SaveRequestMessage message, string strModelPath)
        {
            if (!ServerDebugMode.IsTransactionalSafetyEnabled())
            {
                return;
            }

            // create user's folder
            UserName userName = new UserName(((ClientServer.DataContract.SessionToken.ServiceSessionToken)((ClientServer.DataContract.SessionToken.ModelSessionTokenRequestMessage)message).SessionToken).UserName);

            // Create user's model-specific folder
            string strPath = UserDataFolderStoragePath(strModelPath, (string)userName);

            // The second request of a create-new-central sequence must keep the files uploaded
            // during the first pass. It only swaps the pass tokens and skips the wipe.
            if (!message.FirstPassForCreateNewCentral && IsInCreateNewCentralFirstPass(strModelPath, userName))
            {
                DeleteNewCentralFirstPassToken(strPath);
                CreateNewCentralSecondPassToken(strPath);
                return;
            }

            // Create folder if it doesn't exist, if it exists (but is not in a createnew sequence), clear the user cache as previous sessions may have not been completed.
            if (Directory.Exists(strPath))
            {
                // Anything left from an interrupted earlier save is cleared, so the commit only
                // moves files from this session.
                SharedUtils.dumpFolder(strPath, true);
            }
            else
            {
                Directory.CreateDirectory(strPath);
            }

            if (message.FirstPassForCreateNewCentral)
            {
                // Written after the wipe, otherwise the clear above would delete the token just
                // created.
                CreateNewCentralFirstPassToken(strPath);
            }
        }

        /// <summary>
        /// Return true if the user is in the first pass of createNewCentral sequence.
        /// </summary>
        /// <param name="strModelPath">model path</param>
        /// <param name="userName">user name</param>
        /// <returns>true if user is in the first pass of createNewCentral sequence.</returns>
        public bool IsInCreateNewCentralFirstPass(string strModelPath, UserName userName)
        {
            return File.Exists(Path.Combine(this.UserDataFolderStoragePath(strModelPath, userName.asString()), sCreateNewCentralFirstPassFileName));
        }

        /// <summary>
        /// Return true if the user is in the second pass of createNewCentral sequence.
        /// </summary>
        /// <param name="strModelPath">model path</param>
        /// <param name="userName">user name</param>
        /// <returns>true if user is in the second pass of createNewCentral sequence.</returns>
        public bool IsInCreateNewCentralSecondPass(string strModelPath, UserName userName)
        {
            return File.Exists(Path.Combine(this.UserDataFolderStoragePath(strModelPath, userName.asString()), sCreateNewCentralSecondPassFileName));
        }

        /// <summary>
        /// Return true if the user is in the any pass of createNewCentral sequence.
        /// </summary>
        /// <param name="strModelPath">model path</param>
        /// <param name="userName">user name</param>
        /// <returns>true if user is in the any pass of createNewCentral sequence.</returns>
        public bool IsInCreateNewCentral(string strModelPath, UserName userName)
        {
            return IsInCreateNewCentralFirstPass(strModelPath, userName) || IsInCreateNewCentralSecondPass(strModelPath, userName);
        }

        /// <summary>
        /// Delete file token for first Pass of CreateNewCentral sequence.
        /// </summary>
        /// <param name="strUserModelDataPath">data path</param>
        public void DeleteNewCentralFirstPassToken(string strUserModelDataPath)
        {
            string strFlagFileName = Path.Combine(strUserModelDataPath, sCreateNewCentralFirstPassFileName);
            if (File.Exists(strFlagFileName))
            {
                File.Delete(strFlagFileName);
            }
        }

        /// <summary>
        /// Delete file token for second Pass of CreateNewCentral sequence.
        /// </summary>
        /// <param name="strUserModelDataPath">data path</param>
        public void DeleteNewCentralSecondPassToken(string strUserModelDataPath)
        {
            string strFlagFileName = Path.Combine(strUserModelDataPath, sCreateNewCentralSecondPassFileName);
            if (File.Exists(strFlagFileName))
            {
                File.Delete(strFlagFileName);
            }
        }

        /// <summary>
        /// Create file token for first Pass of CreateNewCentral sequence.
        /// </summary>
        /// <param name="strUserModelDataPath">data path</param>
        public void CreateNewCentralFirstPassToken(string strUserModelDataPath)
        {
            string strFlagFileName = Path.Combine(strUserModelDataPath, sCreateNewCentralFirstPassFileName);
            using (File.Create(strFlagFileName))
            {
            }
        }

        /// <summary>
        /// Create file token for second Pass of CreateNewCentral sequence.
        /// </summary>
        /// <param name="strUserModelDataPath">data path</param>
        public void CreateNewCentralSecondPassToken(string strUserModelDataPath)
        {
            string strFlagFileName = Path.Combine(strUserModelDataPath, sCreateNewCentralSecondPassFileName);
            using (File.Create(strFlagFileName))
            {
            }
        }

        /// <summary>
        /// Commit data
        /// 1. If the user is in the second pass of createNewCentral, delete the second pass token.
        /// 2. Move data from user's temporary data cache to central, overwriting existing files.
        ///    Files that cannot be moved are deleted from the user's cache.
        /// </summary>
        /// <param name="strModelPath">model path</param>
        /// <param name="userName">user name</param>
        /// <param name="version">version number from request message</param>
        /// <param name="firstPassForCreateNewCentral">whether this commit is a firstPassForCreateNewCentral commit</param>
        /// <param name="comment">Revit update comment</param>
        /// <param name="listOfFiles">List of files the caller still want to use after the commit.</param>
        public void CommitData(string strModelPath, UserName userName, ClientServer.DataContract.Model.VersionNumber version, bool firstPassForCreateNewCentral, string comment, out List<string> listOfFiles)
        {
            listOfFiles = null;
            if (!ServerDebugMode.IsTransactionalSafetyEnabled())
            {
                return;
            }

            // Central model data path
            string strModelDataPath = SharedUtils.ModelPathUtils.GetModelDataPathUsingModelPath(strModelPath);

            string strUserModelDataPath = UserDataFolderStoragePath(strModelPath, (string)userName);
            LogUtils.LogMessage("Beginning to CommitData to location:" + strModelDataPath);

            if (firstPassForCreateNewCentral)
            {
                // The first pass keeps its files and token in the user's cache for the second pass.
                return;
            }

            if (IsInCreateNewCentralSecondPass(strModelPath, userName))
            {
                DeleteNewCentralSecondPassToken(strUserModelDataPath);
            }

            // Snapshot taken before the move. It lists the user-cache paths, which no longer exist
            // after a successful move, and only failed files are removed from it.
            listOfFiles = Directory.Exists(strUserModelDataPath) ? new List<string>(Directory.GetFiles(strUserModelDataPath)) : new List<string>();

            // Move files (could have been saved to .files/Users_Temp/<user>/Data path by the client)
            if (Directory.Exists(strUserModelDataPath))
            {
                foreach (string strUsersFilePath in Directory.GetFiles(strUserModelDataPath))
                {
                    bool retryFileMove = false;
                    String strCentralFileDestinationPath = Path.Combine(strModelDataPath, Path.GetFileName(strUsersFilePath));
                    try
                    {
                        // if destination file already exists, then we need to overwrite, else move will not work
                        if (File.Exists(strCentralFileDestinationPath))
                        {
                            // File.Move does not overwrite on .NET Framework, so the central copy
                            // is deleted first. A failure between the delete and the move leaves
                            // central without that file.
                            File.Delete(strCentralFileDestinationPath);
                        }
                        File.Move(strUsersFilePath, strCentralFileDestinationPath);
                    }
                    catch (Exception e)
                    {
                        retryFileMove = true;
                        LogUtils.LogMessage(String.Format("Failed to delete or move file \"{0}\" during CommitData on Accelerator for location \"{1}\".", strCentralFileDestinationPath, strModelDataPath));
                        LogUtils.LogMessage(e);
                    }
                    if (retryFileMove)
                    {
                        // A file that could not be moved is dropped rather than left for a later
                        // commit. An exception here, for example a locked file, aborts the rest of
                        // the loop.
                        File.Delete(strUsersFilePath);
                        listOfFiles.Remove(strUsersFilePath);
                    }
                }
            }

            LogUtils.LogMessage("Ending CommitData for location:" + strModelDataPath);
        }

        /// <summary>
        /// Clean up the user's data cache folder under .files directory.
        /// </summary>
        /// <param name="strModelPath">model path</param>
        /// <param name="userName">user name</param>
        public void CleanupDataFolder(string strModelPath, UserName userName)
        {
            if (!ServerDebugMode.IsTransactionalSafetyEnabled())
            {
                return;
            }

            String strUserFolder = UserDataFolderStoragePath(strModelPath, (string)userName);
            if (Directory.Exists(strUserFolder))
            {
                SharedUtils.dumpFolder(strUserFolder, false);
            }
        }

        /// <summary>
        /// _reqsetsaveaborted_ request sends this request when
        /// current user wants to highlight to another user that his
        /// data save is upset, so he needs to restart the save from scratch.
        /// Called on accelerators.
        /// </summary>
        /// <param name="strModelPath">model path</param>
        /// <param name="userName">user making the request, needs to be different from userWhoseSaveToBeAborted</param>
        /// <param name="userWhoseSaveToBeAborted">user whose save is being upset</param>
        public void AbortDataSave(string strModelPath, UserName userName, UserName userWhoseSaveToBeAborted)
        {
            if (!ServerDebugMode.IsTransactionalSafetyEnabled() ||
                !ServerDebugMode.IsHighCompatibilityModelLockEnabled())
            {
                return;
            }

            // The flag goes in the other user's folder, which is where that user's
            // IsDataSaveAborted looks.
            String strDestFolder = UserDataFolderStoragePath(strModelPath, (string)userWhoseSaveToBeAborted);

            // make sure the directory tree is created, because this might save-abort before the other user had even acquired the CurrentPath data cache,
            // thus the parent folders might not be in place for this to succeed.
            if (!Directory.Exists(strDestFolder))
            {
                // The other user may not have started a save yet, so the folder is created so the
                // flag can be written.
                Directory.CreateDirectory(strDestFolder);
            }

            // Add a save-aborted flag, naming the requesting user, in the data folder of the user whose save is aborted
            AddSaveAbortedFlag(strDestFolder, userName);
        }

        /// <summary>
        /// _reqcheckforsaveaborted_ request sends this message
        /// when user wants to know if he needs to restart data save (because another
        /// user highlighted to him that his data save is upset).
        /// Called on accelerators.
        /// </summary>
        /// <param name="strModelPath">model path</param>
        /// <param name="userName">user making the request</param>
        /// <param name="userWhoAbortedMySave">user who highlighted that the save is upset to you</param>
        /// <returns>whether the user needs to restart the data save</returns>
        public bool IsDataSaveAborted(string strModelPath, UserName userName, out UserName userWhoAbortedMySave)
        {
            userWhoAbortedMySave = null;

            if (!ServerDebugMode.IsTransactionalSafetyEnabled() ||
                !ServerDebugMode.IsHighCompatibilityModelLockEnabled())
            {
                return false;
            }

            String strDestFolder = UserDataFolderStoragePath(strModelPath, (string)userName);

            // The user's data folder is not created here
            if (!Directory.Exists(strDestFolder))
            {
                return false; // as saveAborted for sure can't exist in a folder that does not exist!
            }

            userWhoAbortedMySave = RetrieveSaveAbortedFlag(strDestFolder);

            // A "no one" user name in a flag file is not treated as an abort.
            return userWhoAbortedMySave != null && !userWhoAbortedMySave.isNoOne();
        }

        /// <summary>
        /// marks the data cache of strDestFolderStoragePath as being save-aborted by userAddingTheFlag
        /// </summary>
        /// <param name="strDestFolderStoragePath">personal data folder of data save-aborted user</param>
        /// <param name="userAddingTheFlag">user marking your save as aborted</param>
        public void AddSaveAbortedFlag(string strDestFolderStoragePath, UserName userAddingTheFlag)
        {
            try
            {
                // The requesting user name is encoded in the file name, for example "abortedBy_" +
                // name + ".saf". A name that is not valid in a file name makes File.Create fail,
                // and the abort is then dropped.
                string strFilename = String.Format("{0}{1}{2}", sSaveAbortedFlagFilePrefix, userAddingTheFlag.asString(), sSaveAbortedFlagFileExt);

                using (FileStream fs = File.Create(Path.Combine(strDestFolderStoragePath, strFilename)))
                {
                    fs.Close();
                }
            }
            catch (Exception)
            {
                //System error. Save-abort will be ignored.
                LogUtils.logComment("System error: aborting data/permissions save fails.");
                return;
            }
        }

        /// <summary>
        /// Finds save-aborted flag files in the folder, returns the userName that the first found file stated, or, if no such file, returns null
        /// </summary>
        /// <param name="strFolderStoragePath">personal data folder</param>
        /// <returns>the user who aborted the current user's save, or null</returns>
        public UserName RetrieveSaveAbortedFlag(string strFolderStoragePath)
        {
            DirectoryInfo lqdi = new DirectoryInfo(strFolderStoragePath);
            FileInfo[] lqfi = lqdi.GetFiles(String.Format("{0}*{1}", sSaveAbortedFlagFilePrefix, sSaveAbortedFlagFileExt), SearchOption.TopDirectoryOnly);
            string strSaveAbortedUser = null;

            foreach (FileInfo fi in lqfi)
            {
                // Re-checked because Windows wildcard matching can also return longer extensions
                // such as ".safx" for "*.saf".
                if (fi.Name.EndsWith(sSaveAbortedFlagFileExt))
                {
                    if (!String.IsNullOrEmpty(strSaveAbortedUser))
                    {
                        LogUtils.logComment("Logic error: how could it happen that multiple users aborted the same data/permissions save?");
                    }
                    else
                    {
                        // Strips the prefix and the extension. "abortedBy_bob.saf" gives "bob".
                        // Only the first file enumerated is used.
                        strSaveAbortedUser = fi.Name.Substring(TransactionalSafety.sSaveAbortedFlagFilePrefix.Length, fi.Name.Length - TransactionalSafety.sSaveAbortedFlagFilePrefix.Length - TransactionalSafety.sSaveAbortedFlagFileExt.Length);
                    }
                }
            }

            return string.IsNullOrEmpty(strSaveAbortedUser) ? null : new UserName(strSaveAbortedUser);
        }

        #region #SaveAbortedFlags

        /// <summary>
        /// Prefix used to store save-aborted flag file in data cache of the user whose save is upset
        /// </summary>
        private const string sSaveAbortedFlagFilePrefix = "abortedBy_";

        /// <summary>
        /// File extension used to store save-aborted flag file in data cache of the user whose save is upset
        /// </summary>
        private const string sSaveAbortedFlagFileExt = ".saf";
        #endregion

        #region CreateNewCentral

        /// <summary>
        /// Flag file names: 1st pass
        /// </summary>
        private const string sCreateNewCentralFirstPassFileName = "CreateNewCentralFirstPass.txt";

        /// <summary>
        /// Flag file name: 2nd pass
        /// </summary>
        private const string sCreateNewCentralSecondPassFileName = "CreateNewCentralSecondPass.txt";

        #endregion #CreateNewCentral
    }
}
