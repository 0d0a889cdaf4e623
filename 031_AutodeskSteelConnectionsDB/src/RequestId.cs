namespace Autodesk.SteelConnectionsDB
{
    /// <summary>The requests a connection's dialog hands its handler.</summary>
    internal enum RequestId
    {
        UpdateCodeCheckParameters,
        kModify,
        kModifyFromUIWeb,
        Deleted,
        BottomPlateChanged,
        RotationAngle,
    }
}
