namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper.SyncAccess
{
    /// <summary>
    /// Identifiers for model resources that are accessed through synchronized access.
    /// </summary>
    public enum ModelResourceId
    {
        CentralPermissions,
        LastestPermissionsMirror
    };
}
