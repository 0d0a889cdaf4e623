/*
 * Wraps a native WSM.Interval3d that the object allocates and owns. Each constructor reserves raw
 * memory with Module1.@new, constructs the native value in place and keeps the pointer. Every
 * query or mutator then forwards that pointer to a matching Module1 function. GC.KeepAlive(this)
 * after each native call keeps the wrapper reachable until the call returns. Dispose frees the
 * native memory and nulls the pointer, so any call made after Dispose passes a null pointer to the
 * native code.
 */
using System;
using System.Runtime.InteropServices;

namespace WSMDotNetWrapper
{
    public class APIInterval3d : IDisposable
    {
        /// <summary>
        /// Owned native pointer; it is null if Module1.@new returned null, and again after release.
        /// </summary>
        private unsafe WSM.Interval3d* wsmInterval3d;

        public unsafe APIInterval3d(int flag)
        {
            WSM.Interval3d* memory = (WSM.Interval3d*)Module1.@new(48uL);
            bool constructed = false;
            WSM.Interval3d* interval;
            try
            {
                interval = memory != null ? Module1.constructPtr(memory, flag) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(memory, 48uL);
                }
            }

            wsmInterval3d = interval;
            GC.KeepAlive(this);
        }

        public unsafe APIInterval3d()
        {
            WSM.Interval3d* memory = (WSM.Interval3d*)Module1.@new(48uL);
            bool constructed = false;
            WSM.Interval3d* interval;
            try
            {
                interval = memory != null ? Module1.constructPtr(memory) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(memory, 48uL);
                }
            }

            wsmInterval3d = interval;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Frees with the same size used at allocation, then clears the field so the wrapper no
        /// longer refers to the freed memory.
        /// </summary>
        private unsafe void release()
        {
            Module1.delete(wsmInterval3d, 48uL);
            wsmInterval3d = null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool isNull()
        {
            bool result = Module1.isNullPtr(wsmInterval3d);
            GC.KeepAlive(this);
            return result;
        }

        public unsafe void init()
        {
            Module1.initPtr(wsmInterval3d);
            GC.KeepAlive(this);
        }

        public unsafe void enlarge(double howMuch)
        {
            Module1.enlargePtr(wsmInterval3d, howMuch);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The index is passed straight to the native call with no range check on this side.
        /// </summary>
        public unsafe double length(int i)
        {
            double result = Module1.lengthPtr(wsmInterval3d, i);
            GC.KeepAlive(this);
            return result;
        }

        public unsafe double length()
        {
            double result = Module1.lengthPtr(wsmInterval3d);
            GC.KeepAlive(this);
            return result;
        }

        public unsafe double lengthSqrd()
        {
            double result = Module1.lengthSqrdPtr(wsmInterval3d);
            GC.KeepAlive(this);
            return result;
        }

        public unsafe double volume()
        {
            double result = Module1.volumePtr(wsmInterval3d);
            GC.KeepAlive(this);
            return result;
        }

        public unsafe double area()
        {
            double result = Module1.areaPtr(wsmInterval3d);
            GC.KeepAlive(this);
            return result;
        }

        public unsafe double perimeter()
        {
            double result = Module1.perimeterPtr(wsmInterval3d);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Only the disposing path frees native memory; a call with false does nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                release();
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
