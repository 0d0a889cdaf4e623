using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Gardenia.Alignment;

namespace Gardenia.AlignmentCLR
{
    /// <summary>A horizontal alignemnt consits of HCurve sections</summary>
    public unsafe partial class HAlignment : ICppInstance, IDisposable
    {
        private Gardenia.Alignment.HAlignment* __instance;

        protected bool __ownsNativeInstance;

        public unsafe Gardenia.Alignment.HAlignment* NativePtr
        {
            get => __instance;
            set => __instance = value;
        }

        public virtual nint __Instance
        {
            get
            {
                var tmp = new IntPtr(__instance);
                GC.KeepAlive(this);
                return tmp;
            }

            set
            {
                __instance = (Gardenia.Alignment.HAlignment*)value.ToPointer();
                GC.KeepAlive(this);
            }
        }

        public static unsafe HAlignment __CreateInstance(nint native)
        {
            return new HAlignment((Gardenia.Alignment.HAlignment*)native.ToPointer());
        }

        public unsafe HAlignment(Gardenia.Alignment.HAlignment* native)
        {
            __ownsNativeInstance = false;
            __instance = native;
        }

        /// <summary>Check if the HAlignment is empty.</summary>
        /// <returns>True if there are no HCurves defined</returns>
        public unsafe bool Empty
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool __ret = Module1.cpm(__instance);
                GC.KeepAlive(this);
                return __ret;
            }
        }

        /// <summary>Get the length of the entire HAlignment.</summary>
        /// <returns>The horizontal alignment accumulated length</returns>
        public unsafe double Length
        {
            get
            {
                double __ret = Module1.cpl(__instance);
                GC.KeepAlive(this);
                return __ret;
            }
        }

        /// <summary>Unsigned area computation from HCurve sections. X,Y coordinates.</summary>
        /// <returns>Unsigned area computation from HCurve sections in X-Y plane</returns>
        public unsafe double Area2D
        {
            get
            {
                double __ret = Module1.cpk(__instance);
                GC.KeepAlive(this);
                return __ret;
            }
        }

        /// <summary>Check if the input alignment construction geometry is closed, that is the boundary is a closed curve.</summary>
        /// <returns>True if input alignment geometry is closed, default is false</returns>
        public unsafe bool IsClosedGeometry
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool __ret = Module1.cpj(__instance);
                GC.KeepAlive(this);
                return __ret;
            }
        }

        /// <summary>Check if HAlignment contains disconnected alignment parts or curve elements that are not touching. Distance between two adjacent HCurves is higher than 100 times the tolerance (currently apporx. 1mm).</summary>
        /// <returns>True if HAlignment contains disconnected parts</returns>
        public unsafe bool ContainsDisconnectedCurves
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool __ret = Module1.cpi(__instance);
                GC.KeepAlive(this);
                return __ret;
            }
        }

        [SpecialName]
        [return: MarshalAs(UnmanagedType.U1)]
        public static unsafe bool op_Equality(HAlignment __op, HAlignment rhs)
        {
            bool __opIsNull = ReferenceEquals(__op, null);
            bool __rhsIsNull = ReferenceEquals(rhs, null);
            if (__opIsNull || __rhsIsNull)
            {
                return __opIsNull && __rhsIsNull;
            }

            return Module1.cqd(__op.__instance, rhs.__instance);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(object obj)
        {
            return op_Equality(this, (HAlignment)obj);
        }

        /// <summary>Check if HAlignment parmaters are equal to a source HAlignment within tolerance.</summary>
        /// <param name="sourceHAlignment">Source to comparison</param>
        /// <returns>True if alignment has any changes from source alignment</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool HasChanges(HAlignment sourceHAlignment)
        {
            if (object.ReferenceEquals(sourceHAlignment, null))
            {
                throw new ArgumentNullException("sourceHAlignment", "Cannot be null because it is a C++ reference (&).");
            }

            bool __ret;
            Gardenia.Alignment.HAlignment* __native_sourceHAlignment = sourceHAlignment.NativePtr;
            __ret = Module1.cqb(__instance, __native_sourceHAlignment);
            GC.KeepAlive(this);
            return __ret;
        }

        /// <summary>This method allows user to add new HCurve to the end of the HAlignment</summary>
        /// <param name="curve">New curve to be added to end of HCurve</param>
        /// <returns>StatusCode</returns>
        public unsafe StatusCode AddCurve(HCurve curve)
        {
            if (object.ReferenceEquals(curve, null))
            {
                throw new ArgumentNullException("curve", "Cannot be null because it is a C++ reference (&).");
            }

            // Only the pointer is passed, so the native side reads the curve that this wrapper
            // points at.
            Gardenia.Alignment.HCurve* __native_curve = curve.NativePtr;
            Gardenia.Alignment.StatusCode __ret = Module1.cqa(__instance, __native_curve);
            GC.KeepAlive(this);
            // The native status is cast straight to the managed enum. Check it with
            // StatusCodes.Succeeded; no exception is thrown on failure.
            return (StatusCode)__ret;
        }

        /// <summary>This method replaces all the curves in the HAlignment</summary>
        /// <param name="curve">New curve replacing all existing curves</param>
        /// <returns>StatusCode</returns>
        public unsafe StatusCode ReplaceCurve(HCurve curve)
        {
            if (object.ReferenceEquals(curve, null))
            {
                throw new ArgumentNullException("curve", "Cannot be null because it is a C++ reference (&).");
            }

            Gardenia.Alignment.HCurve* __native_curve = curve.NativePtr;
            Gardenia.Alignment.StatusCode __ret = Module1.cpz(__instance, __native_curve);
            GC.KeepAlive(this);
            return (StatusCode)__ret;
        }

        /// <summary>This method removes all all-ready defined curves in HAlignment</summary>
        public unsafe void RemoveAllCurves()
        {
            Module1.cpx(__instance);
            GC.KeepAlive(this);
        }

        /// <summary>This method reverses the HCurve coordinates and the order of HCurve elements, effectively reversing the alignment construction direction.</summary>
        public unsafe void Reverse()
        {
            Module1.cpw(__instance);
            GC.KeepAlive(this);
        }

        /// <summary>This method gets the HCurve at a specific distance</summary>
        /// <param name="distance">Distance containing the HCurve element.</param>
        /// <param name="curve">HCurve at accumulated distance from alignment start. The null pointer is returned if the value is out of bounds</param>
        /// <returns>StatusCode</returns>
        public unsafe StatusCode GetCurveAtDistance(double distance, HCurve curve)
        {
            if (object.ReferenceEquals(curve, null))
            {
                throw new ArgumentNullException("curve", "Cannot be null because it is a C++ reference (&).");
            }

            // The result is written into the native object behind curve, so the caller must pass a
            // wrapper that already holds a valid pointer.
            Gardenia.Alignment.HCurve* __native_curve = curve.NativePtr;
            Gardenia.Alignment.StatusCode __ret = Module1.cpv(__instance, distance, __native_curve);
            GC.KeepAlive(this);
            return (StatusCode)__ret;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                csq();
            }
        }

        /// <summary>
        /// Disposes the instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
