/*
 * Owns a native WSM.Plane that is allocated and constructed in place. Validity, comparison and
 * negation are forwarded to Module1 functions, and the normal is exposed as a managed
 * APIUnitVector3d. Each call is followed by GC.KeepAlive(this) so the wrapper, and thus its
 * pointer, stays reachable during the native call. Dispose frees the memory.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WSMDotNetWrapper
{
    public class APIPlane : IDisposable
    {
        private unsafe WSM.Plane* wsmPlane;

        public unsafe APIPlane()
        {
            WSM.Plane* memory = (WSM.Plane*)Module1.@new(32uL);
            bool constructed = false;
            WSM.Plane* plane;
            try
            {
                plane = memory != null ? Module1.constructPtr(memory) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(memory, 32uL);
                }
            }

            wsmPlane = plane;
            GC.KeepAlive(this);
        }

        private unsafe void release()
        {
            Module1.delete(wsmPlane, 32uL);
            wsmPlane = null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool isValid()
        {
            bool result = Module1.isValidPtr(wsmPlane);
            GC.KeepAlive(this);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool isEqual(APIPlane other, double dTol)
        {
            // Reads the other plane's native pointer directly; both the caller's dTol and the
            // fixed 1E-20 are passed through to the native comparison.
            bool result = Module1.isEqualPtr(wsmPlane, other.wsmPlane, dTol, 1E-20);
            GC.KeepAlive(this);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool isEquivalent(APIPlane other, double dTol)
        {
            bool result = Module1.isEquivalentPtr(wsmPlane, other.wsmPlane, dTol, 1E-20);
            GC.KeepAlive(this);
            return result;
        }

        public unsafe APIPlane negate()
        {
            // Negates the native plane in place and returns this, so calls can be chained; no copy
            // is made.
            Module1.negatePtr(wsmPlane);
            GC.KeepAlive(this);
            return this;
        }

        public unsafe APIUnitVector3d getNormal()
        {
            // Reinterprets the start of the native plane as a WSM.UnitVector3d and hands that
            // pointer to APIClassConvert.Convert to build the managed result.
            APIUnitVector3d result = APIClassConvert.Convert((WSM.UnitVector3d*)wsmPlane);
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
