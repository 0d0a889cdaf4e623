// Stand-in for the host's API: the kinds of rendering assets.
namespace Autodesk.Revit.DB.Visual
{
    public enum AssetType
    {
        Appearance,
        BlobProperty,
    }
}
