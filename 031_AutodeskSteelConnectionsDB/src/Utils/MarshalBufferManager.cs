/*
 * Wraps one unmanaged AllocHGlobal block, created either at a given size or as a copy of managed
 * bytes. GetBytes copies the block back into managed memory. Dispose or the finalizer frees the
 * block once. The static helpers work on raw pointers that the caller must release with Free.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Autodesk.SteelConnectionsDB.Utils
{
  class MarshalBufferManager : IDisposable
  {
    /// <summary>
    /// A size of zero or less leaves Buffer at IntPtr.Zero and BufferSize at 0. AllocHGlobal does
    /// not initialize the block, so its contents start undefined.
    /// </summary>
    public MarshalBufferManager(int requireBufferSize)
    {
      if (requireBufferSize > 0)
      {
        currentBufferSize = requireBufferSize;
        buffer = MarshalBufferManager.Alloc(currentBufferSize);
      }
    }

    public MarshalBufferManager(byte[] data)
    {
      if (null != data)
      {
        currentBufferSize = data.Length;
        if (0 < currentBufferSize)
        {
          buffer = Marshal.AllocHGlobal(currentBufferSize);
          Marshal.Copy(data, 0, buffer, currentBufferSize);
        }
      }
    }

    /// <summary>
    /// ToArray throws on a null sequence; the byte[] overload instead tolerates null.
    /// </summary>
    public MarshalBufferManager(IEnumerable<byte> data)
    {
      var dataAsArray = data.ToArray();
      currentBufferSize = dataAsArray.Length;
      if (0 < currentBufferSize)
      {
        buffer = Marshal.AllocHGlobal(currentBufferSize);
        Marshal.Copy(dataAsArray, 0, buffer, currentBufferSize);
      }
    }

    ~MarshalBufferManager()
    {
      Dispose(false);
    }

    static public IntPtr Alloc(int requireBufferSize)
    {
      return Marshal.AllocHGlobal(requireBufferSize);
    }

    static public void Free(IntPtr buffer)
    {
      Marshal.FreeHGlobal(buffer);
    }

    /// <summary>
    /// Returns IntPtr.Zero for null or empty data, so Free should only be called on a non-zero
    /// result.
    /// </summary>
    static public IntPtr Bytes2Buffer(byte[] data)
    {
      IntPtr ret = IntPtr.Zero;
      if (null != data && 0 != data.Length)
      {
        ret = MarshalBufferManager.Alloc(data.Length);
        Marshal.Copy(data, 0, ret, data.Length);
      }
      return ret;
    }

    /// <summary>
    /// Returns null, not an empty array, when nDataSize is zero or negative.
    /// </summary>
    static public byte[] Buffer2Bytes(IntPtr data, int nDataSize)
    {
      byte[] ret = null;
      if (nDataSize > 0)
      {
        ret = new byte[nDataSize];
        Marshal.Copy(data, ret, 0, nDataSize);
      }
      return ret;
    }

    public IntPtr Buffer
    {
      get
      {
        return buffer;
      }
    }

    /// <summary>
    /// Returns a fresh managed copy of the block, or null when the size is zero or less.
    /// </summary>
    public byte[] GetBytes()
    {
      SCAssert.Assert(buffer != IntPtr.Zero, "Null pointer!");

      if (currentBufferSize <= 0)
      {
        return null;
      }
      byte[] outVal = new byte[currentBufferSize];
      Marshal.Copy(buffer, outVal, 0, currentBufferSize);
      return outVal;
    }

    public int BufferSize
    {
      get
      {
        return currentBufferSize;
      }
    }

    #region IDisposable Support
    bool disposedValue = false;

    /// <summary>
    /// The block is freed whether or not disposing is true, because unmanaged memory is not
    /// reclaimed by the GC.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!disposedValue)
      {
        if (IntPtr.Zero != buffer)
        {
          MarshalBufferManager.Free(buffer);
          buffer = IntPtr.Zero;
        }
        disposedValue = true;
      }
    }

    /// <summary>
    /// GC.SuppressFinalize is not called here, so the finalizer still runs later but finds
    /// disposedValue already set.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
    }

    IntPtr buffer = IntPtr.Zero;
    int currentBufferSize = 0;
    #endregion
  }
}
