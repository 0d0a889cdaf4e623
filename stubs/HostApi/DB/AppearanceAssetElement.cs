// Stand-in for the host's API: an appearance asset of the model. Its asset's kind, RPC content (base64) and texture file are kept in the
// parameters "AssetType", "RpcBlob" and "Texture", so they survive the model file.
using System;
using Autodesk.Revit.DB.Visual;

namespace Autodesk.Revit.DB
{
    public class AppearanceAssetElement : Element
    {
        public AppearanceAssetElement(Document document) : base(document) { }

        public Asset GetRenderingAsset() => new Asset
        {
            Name = Name,
            AssetType = ParameterValues.TryGetValue("AssetType", out var type) && type is string text ? (AssetType)Enum.Parse(typeof(AssetType), text) : AssetType.Appearance,
            Blob = ParameterValues.TryGetValue("RpcBlob", out var blob) && blob is string base64 ? Convert.FromBase64String(base64) : null,
        };

        /// <summary>Stand-in plumbing: the texture file the appearance names; null when none.</summary>
        public string TexturePath => ParameterValues.TryGetValue("Texture", out var path) ? path as string : null;
    }
}
