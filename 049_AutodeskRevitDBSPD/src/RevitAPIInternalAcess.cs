/*
 * Copies a blob-property asset's RPC blob into unmanaged memory and returns the pointer with its
 * size in bytes, or IntPtr.Zero with size 0 on failure.
 */
using System;
using System.Runtime.InteropServices;

namespace Autodesk.Revit.DB.SPD
{
    public static class RevitAPIInternalAcess
    {
        public static IntPtr GetPropertyBlobBuffer(Visual.Asset pAsset, out int blobBufferSize)
        {
            // Early return for incorrect asset type
            if (pAsset.AssetType != Visual.AssetType.BlobProperty)
            {
                blobBufferSize = 0;
                return IntPtr.Zero;
            }

            int bufferSize = 262144; //256K 
            IntPtr pByteBuffer = Marshal.AllocHGlobal(bufferSize);

            int memBufferSize = Visual.AssetUtils.ExtractRPCBlobFromAsset(pAsset, pByteBuffer, bufferSize);

            // The extract call's result is taken as the blob size, and a value above the buffer
            // size as the size needed: a 300000-byte blob grows the 262144-byte buffer to 300000,
            // then extracts again.
            if (memBufferSize > bufferSize)
            {
                bufferSize = memBufferSize;
                pByteBuffer = Marshal.ReAllocHGlobal(pByteBuffer, (IntPtr)bufferSize);
                memBufferSize = Visual.AssetUtils.ExtractRPCBlobFromAsset(pAsset, pByteBuffer, bufferSize);
            }

            // Zero, or still too large after the one retry, counts as failure, so the buffer is
            // freed here.
            if (memBufferSize == 0 || memBufferSize > bufferSize)
            {
                Marshal.FreeHGlobal(pByteBuffer);
                blobBufferSize = 0;
                return IntPtr.Zero;
            }
            else
            {
                blobBufferSize = memBufferSize;
                // The caller owns this AllocHGlobal memory and must release it with
                // Marshal.FreeHGlobal.
                return pByteBuffer;
            }
        }
    }
}
