namespace Autodesk.CoordinationModelDB
{
    /// <summary>
    /// Where an instance of a coordination model link is placed: at the models' shared coordinates
    /// (chosen automatically), origin to origin, or as the link was first placed.
    /// </summary>
    public enum NavisworksLinkPositionType
    {
        Auto_Shared_Coordinates,
        OriginToOrigin,
        Original,
        Shared = Auto_Shared_Coordinates,
        Registration = Original,
    }
}
