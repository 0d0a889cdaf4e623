namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper.TransactionalSafety
{
    using System.Collections.Generic;

    using ClientServer.DataContract.Model;
    using ClientServer.DataContract.TransactionalSafety;
    using ClientServer.DataContract.SessionToken;

    using Server.Helper.Exceptions;

    /// <summary>
    /// Declares the server's transactional-safety operations for a model path and user. They cover
    /// per-user folder and upload or download path lookups, and creating the data folder for a save
    /// request. First-pass and second-pass create-new-central tokens can be created, deleted and
    /// queried. The interface also covers committing data at a version, cleaning up the data
    /// folder, and setting, checking and reading a save-aborted flag that names a user.
    /// </summary>
    public interface ITransactionalSafety
    {
        string UserFolderStoragePath(string strModelPath, string strUserName);
        string UserDataFolderStoragePath(string strModelPath, string strUserName);
        string UserPermissionsFolderStoragePath(string strModelPath, UserName strUserName);
        string GetPathForFileUploadOrDownload(string strModelPath, string strFileName, ServiceSessionToken sessionToken);
        void CreateDataFolder(SaveRequestMessage message, string strModelPath);
        bool IsInCreateNewCentralFirstPass(string strModelPath, UserName userName);
        bool IsInCreateNewCentralSecondPass(string strModelPath, UserName userName);
        bool IsInCreateNewCentral(string strModelPath, UserName userName);
        void DeleteNewCentralFirstPassToken(string strUserModelDataPath);
        void DeleteNewCentralSecondPassToken(string strUserModelDataPath);
        void CreateNewCentralFirstPassToken(string strUserModelDataPath);
        void CreateNewCentralSecondPassToken(string strUserModelDataPath);
        /// <summary>
        /// The implementation assigns listOfFiles with the file names the commit reports.
        /// </summary>
        void CommitData(string strModelPath, UserName userName, VersionNumber version, bool firstPassForCreateNewCentral, string comment, out List<string> listOfFiles);
        
        void CleanupDataFolder(string strModelPath, UserName userName);
        void AbortDataSave(string strModelPath, UserName userName, UserName userWhoseSaveToBeAborted);
        /// <summary>
        /// Gives a bool answer and returns the aborting user through the out parameter.
        /// </summary>
        bool IsDataSaveAborted(string strModelPath, UserName userName, out UserName userWhoAbortedMySave);
        void AddSaveAbortedFlag(string strDestFolderStoragePath, UserName userAddingTheFlag);
        UserName RetrieveSaveAbortedFlag(string strFolderStoragePath);
    }
}
