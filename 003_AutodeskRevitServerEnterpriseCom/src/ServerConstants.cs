/*
 * Shared constants for server code: user names, binding names, database file names, folder names
 * and a path separator.
 */
namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper
{
  public class ServerConstants
  {
    public const string gstrAutoSyncUserName = "AutoSyncProcess";
    public const string BindingNameTcpStreaming = "TcpStreaming";
    public const string BindingNameFastResponse = "FastResponse";
    public const string BindingNameTcpNonStreaming = "PermissionsCentralWebService_NetTcpBinding";
    public const string CacheModelIDToHostNodeMappingDatabaseName = "HostNodeForCachedModels.db3";
    public const string SyncDatabaseName = "Data_Sync.db3";
    public const string SyncDatabaseName_New = "Data_Sync_DataAccessSession.db3";
    public const string ModelDatabaseName = "Model.db3";
    public const string LocalServerCacheLockDatabaseName = "LocalServer_Cache.db3";
    public const string ModelDataAccessDatabaseName = "ModelDataAccess.db3";
    public const string getTempRepositoryPath = "c:\\Temp\\ServerRootDir\\TempRepository";
    public const string ModelLocationDatabaseName = "ModelLocationTable.db3";
    public const string RevitServerAdminUserName = "RevitServerAdmin";
    public const string usersRootFolderNameForTransactionalSafety = "Users_Temp";
    public const char RESTServiceURISpecialPathSeperator = '|';
    /// <summary>
    /// Matches the literal that ModelDataTransaction uses when it builds TransactionTempFolderPath.
    /// </summary>
    public const string TransactionTempFolderName = "Tx_Temp";
    public const int ExpiredTimeOfTransactionTempFolder = 24;
  }
}
