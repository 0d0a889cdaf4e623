/*
 * Owns a native WSM.Line3d using the same allocate, construct-in-place and free pattern as the
 * other wrappers. Its only query is a validity check that forwards to Module1.isValidPtr, and
 * Dispose releases the native memory.
 */
using System;
using System.Runtime.InteropServices;

namespace WSMDotNetWrapper
{
    public class APILine3d : IDisposable
    {
        private unsafe WSM.Line3d* wsmLine;

        /// <summary>
        /// A throw from constructPtr leaves constructed false, so the finally block frees the raw
        /// block before the exception escapes.
        /// </summary>
        public unsafe APILine3d()
        {
            WSM.Line3d* memory = (WSM.Line3d*)Module1.@new(48uL);
            bool constructed = false;
            WSM.Line3d* line;
            try
            {
                line = memory != null ? Module1.constructPtr(memory) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(memory, 48uL);
                }
            }

            wsmLine = line;
            GC.KeepAlive(this);
        }

        private unsafe void release()
        {
            // Clearing the field after delete keeps the wrapper from holding a dangling pointer.
            Module1.delete(wsmLine, 48uL);
            wsmLine = null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool isValid()
        {
            bool result = Module1.isValidPtr(wsmLine);
            GC.KeepAlive(this);
            return result;
        }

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
