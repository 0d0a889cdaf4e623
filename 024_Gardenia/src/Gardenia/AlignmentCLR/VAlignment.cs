using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Gardenia.Alignment;

namespace Gardenia.AlignmentCLR
{
    /// <summary>A vertical alignemnt consists of VCurve sections</summary>
    public unsafe partial class VAlignment : ICppInstance, IDisposable
    {
        private Gardenia.Alignment.VAlignment* __instance;

        protected bool __ownsNativeInstance;

        public unsafe Gardenia.Alignment.VAlignment* NativePtr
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
                __instance = (Gardenia.Alignment.VAlignment*)value.ToPointer();
                GC.KeepAlive(this);
            }
        }

        public static unsafe VAlignment __CreateInstance(nint native)
        {
            return new VAlignment((Gardenia.Alignment.VAlignment*)native.ToPointer());
        }

        public unsafe VAlignment(Gardenia.Alignment.VAlignment* native)
        {
            __ownsNativeInstance = false;
            __instance = native;
        }

        /// <summary>Check if the alignment is empty, ie there are no VCurves defined.</summary>
        /// <returns>True if there are no VCurves defined</returns>
        public unsafe bool Empty
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool __ret = Module1.cqu(__instance);
                GC.KeepAlive(this);
                return __ret;
            }
        }

        /// <summary>Get the length of the vertical alignment project to x-y plane.</summary>
        /// <returns>The vertical alignment accumulated length</returns>
        public unsafe double Length
        {
            get
            {
                double __ret = Module1.cqt(__instance);
                GC.KeepAlive(this);
                return __ret;
            }
        }

        /// <summary>Check if VAlignment contains disconnected alignment parts or curve elements that are not touching. Distance between two adjacent VCurves is higher than 100 times the tolerance (currently apporx. 1mm).</summary>
        /// <returns>True if VAlignment contains disconnected parts</returns>
        public unsafe bool ContainsDisconnectedCurves
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool __ret = Module1.cqs(__instance);
                GC.KeepAlive(this);
                return __ret;
            }
        }

        [SpecialName]
        [return: MarshalAs(UnmanagedType.U1)]
        public static unsafe bool op_Equality(VAlignment __op, VAlignment rhs)
        {
            bool __opIsNull = ReferenceEquals(__op, null);
            bool __rhsIsNull = ReferenceEquals(rhs, null);
            if (__opIsNull || __rhsIsNull)
            {
                return __opIsNull && __rhsIsNull;
            }

            return Module1.crn(__op.__instance, rhs.__instance);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(object obj)
        {
            return op_Equality(this, (VAlignment)obj);
        }

        /// <summary>Check if VAlignment parmaters are equal to a source VAlignment within input tolerance.</summary>
        /// <param name="sourceVAlignment">Source to comparison</param>
        /// <returns>True if any alignments have changes from source alignment</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool HasChanges(VAlignment sourceVAlignment)
        {
            if (object.ReferenceEquals(sourceVAlignment, null))
            {
                throw new ArgumentNullException("sourceVAlignment", "Cannot be null because it is a C++ reference (&).");
            }

            bool __ret;
            Gardenia.Alignment.VAlignment* __native_sourceVAlignment = sourceVAlignment.NativePtr;
            __ret = Module1.crl(__instance, __native_sourceVAlignment);
            GC.KeepAlive(this);
            return __ret;
        }

        /// <summary>This method allows user to add new VCurve to the end of the VAlignment</summary>
        /// <param name="curve">New curve to be added to end of VCurve</param>
        /// <returns>StatusCode</returns>
        public unsafe StatusCode AddCurve(VCurve curve)
        {
            if (object.ReferenceEquals(curve, null))
            {
                throw new ArgumentNullException("curve", "Cannot be null because it is a C++ reference (&).");
            }

            Gardenia.Alignment.VCurve* __native_curve = curve.NativePtr;
            Gardenia.Alignment.StatusCode __ret = Module1.crk(__instance, __native_curve);
            GC.KeepAlive(this);
            return (StatusCode)__ret;
        }

        /// <summary>This method replaces all the curves in VAlignment by the VCurve object</summary>
        /// <param name="curve">New curve replacing all existing curves</param>
        /// <returns>StatusCode</returns>
        public unsafe StatusCode ReplaceCurve(VCurve curve)
        {
            if (object.ReferenceEquals(curve, null))
            {
                throw new ArgumentNullException("curve", "Cannot be null because it is a C++ reference (&).");
            }

            Gardenia.Alignment.VCurve* __native_curve = curve.NativePtr;
            Gardenia.Alignment.StatusCode __ret = Module1.crj(__instance, __native_curve);
            GC.KeepAlive(this);
            return (StatusCode)__ret;
        }

        /// <summary>This method removes all all-ready defined curves in VAlignment</summary>
        public unsafe void RemoveAllCurves()
        {
            Module1.crh(__instance);
            GC.KeepAlive(this);
        }

        /// <summary>This method reverse the curve elements, effectively reversing the construction direction of the alignment</summary>
        /// <param name="refHALength">Reference horizontal alignmnet length</param>
        public unsafe void Reverse(double refHALength)
        {
            // refHALength is passed straight to native code without validation.
            Module1.crg(__instance, refHALength);
            GC.KeepAlive(this);
        }

        /// <summary>This method gets the VCurve at a specific distance</summary>
        /// <param name="atDistance">Distance containing the VCurve element</param>
        /// <param name="curve">VCurve at accumulated distance from alignment start</param>
        /// <returns>StatusCode</returns>
        public unsafe StatusCode GetCurveAtDistance(double atDistance, VCurve curve)
        {
            if (object.ReferenceEquals(curve, null))
            {
                throw new ArgumentNullException("curve", "Cannot be null because it is a C++ reference (&).");
            }

            // The result is written into the native object behind curve, so curve must already
            // wrap a valid pointer.
            Gardenia.Alignment.VCurve* __native_curve = curve.NativePtr;
            Gardenia.Alignment.StatusCode __ret = Module1.crd(__instance, atDistance, __native_curve);
            GC.KeepAlive(this);
            return (StatusCode)__ret;
        }

        /// <summary>This method trims the alignment curve section from either the start or end of the horizontal alignment to a new value.</summary>
        /// <param name="xTrim">Value to trim against</param>
        /// <param name="trimStart">If true we trim the start of the alignment, that is, all elements before the xEndTval will be removed and a new curve element will be inserted at start. If false, we trim the end of the alignment, so all elements after the xEndTval is removed and a new element will be insertered at end of section</param>
        /// <returns>StatusCode</returns>
        public unsafe StatusCode TrimTo(double xTrim, [MarshalAs(UnmanagedType.U1)] bool trimStart)
        {
            // Failure comes back as a StatusCode, never as an exception.
            Gardenia.Alignment.StatusCode __ret = Module1.cqw(__instance, xTrim, trimStart);
            GC.KeepAlive(this);
            return (StatusCode)__ret;
        }

        /// <summary>This method calculates a new vertical alignment based upon update of a horizontal alignment.</summary>
        /// <param name="hAlignmentSource">Source Horizontal Alignment</param>
        /// <param name="vAlignmentSource">Source Vertical Alignment</param>
        /// <param name="hAlignmentTarget">Target Horizontal Alignment Target</param>
        /// <param name="vAlignmentTarget">Target Vertical Alignment</param>
        /// <returns>True if success</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public static unsafe bool GetAdjustedVAlignment(HAlignment hAlignmentSource, VAlignment vAlignmentSource, HAlignment hAlignmentTarget, VAlignment vAlignmentTarget)
        {
            if (object.ReferenceEquals(hAlignmentSource, null))
            {
                throw new ArgumentNullException("hAlignmentSource", "Cannot be null because it is a C++ reference (&).");
            }

            Gardenia.Alignment.HAlignment* __native_hAlignmentSource = hAlignmentSource.NativePtr;

            if (object.ReferenceEquals(vAlignmentSource, null))
            {
                throw new ArgumentNullException("vAlignmentSource", "Cannot be null because it is a C++ reference (&).");
            }

            Gardenia.Alignment.VAlignment* __native_vAlignmentSource = vAlignmentSource.NativePtr;

            if (object.ReferenceEquals(hAlignmentTarget, null))
            {
                throw new ArgumentNullException("hAlignmentTarget", "Cannot be null because it is a C++ reference (&).");
            }

            Gardenia.Alignment.HAlignment* __native_hAlignmentTarget = hAlignmentTarget.NativePtr;

            if (object.ReferenceEquals(vAlignmentTarget, null))
            {
                throw new ArgumentNullException("vAlignmentTarget", "Cannot be null because it is a C++ reference (&).");
            }

            Gardenia.Alignment.VAlignment* __native_vAlignmentTarget = vAlignmentTarget.NativePtr;

            // No GC.KeepAlive on the arguments after this call, unlike the instance methods.
            return Module1.cqv(__native_hAlignmentSource, __native_vAlignmentSource, __native_hAlignmentTarget, __native_vAlignmentTarget);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                csu();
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
