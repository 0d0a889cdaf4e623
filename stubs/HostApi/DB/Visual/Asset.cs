// Stand-in for the host's API: a rendering asset; a blob-property asset carries its RPC content as bytes.
namespace Autodesk.Revit.DB.Visual
{
    public class Asset
    {
        public string Name { get; set; }
        public AssetType AssetType { get; set; }

        /// <summary>Stand-in plumbing: the RPC content of a blob-property asset; null when none.</summary>
        public byte[] Blob { get; set; }
    }
}
