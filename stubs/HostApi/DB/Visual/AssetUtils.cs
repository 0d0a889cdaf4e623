// Stand-in for the host's API: asset utilities; extracts a blob-property asset's RPC content into a caller's buffer.
using System;
using System.Runtime.InteropServices;

namespace Autodesk.Revit.DB.Visual
{
    public static class AssetUtils
    {
        /// <summary>The blob's size; it is copied only when it fits the buffer. 0 when the asset holds no blob.</summary>
        public static int ExtractRPCBlobFromAsset(Asset asset, IntPtr buffer, int bufferSize)
        {
            if (asset?.Blob == null || asset.Blob.Length == 0)
            {
                return 0;
            }
            if (asset.Blob.Length <= bufferSize)
            {
                Marshal.Copy(asset.Blob, 0, buffer, asset.Blob.Length);
            }
            return asset.Blob.Length;
        }
    }
}
